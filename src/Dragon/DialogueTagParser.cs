using System.Collections.Generic;

using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Splits a line into visible text plus tags keyed by the visible-text index at which they take
    /// effect.
    /// </summary>
    public class DialogueTagParser : MonoBehaviour
    {
        public struct ParsePackage
        {
            public Dictionary<int, List<MetaData>> metaMappings;

            public string parsedText;
        }

        /*
            This has to have examining substrings within it, because using '<' '>' in a string means that we expect meta data, which
            we need to find the appropraite index and processes
        */
        public static ParsePackage ParseText(string text)
        {
            // string.Insert is not a good option because it generates garbage for every single insertion
            // while being kind of slow. considering the amount this is going to be run, it'd be a good idea to avoid
            // a continuous string.insert
            string parsedText = string.Empty;

            ParsePackage returnPackage;
            // Keys are positions in parsedText; several tags at the same position share one list
            // in source order.
            returnPackage.metaMappings = new Dictionary<int, List<MetaData>>();
            returnPackage.parsedText = string.Empty;

            // The loop is capped at 1000 iterations counting both characters and tags, so any text
            // past that is dropped from parsedText.
            int maxEvents = 1000;
            int count = 0;
            int i = 0;
            while (i < text.Length && count < maxEvents)
            {
                count++;
                if (text[i] == '<')
                {
                    int j = 1;
                    for (j = 1; i + j < text.Length; j++)
                    {
                        if (text[i + j] == '>')
                        {
                            // jump down into the substring
                            bool taken = DialogueTagParser.AddMetaData(ref returnPackage, parsedText.Length, text.Substring(i + 1, j - 1));
                            // Tags the parser does not know, such as <ACCEPT> or button names,
                            // stay in the text for later stages to handle.
                            if (!taken)
                            {
                                parsedText += string.Format("<{0}>", text.Substring(i + 1, j - 1));
                            }
                            break;
                        }
                    }

                    // With no closing '>' the for loop ends with j at text.Length - i, so i jumps
                    // past the end and the rest of the text is dropped. For "ab<cd" the output is
                    // "ab".
                    i = i + j + 1;
                }
                else
                {
                    parsedText += text[i];
                    i++;
                }
            }

            returnPackage.parsedText = parsedText;

            return returnPackage;
        }

        #region Tag Creator

        /// <summary>
        /// Returns false only for an unknown tag name. A known event= or audio= tag with a
        /// non-numeric id still returns true and stores a null entry.
        /// </summary>
        private static bool AddMetaData(ref ParsePackage package, int index, string metadata)
        {
            MetaData createData = null;

            string lowerCased = metadata.ToLower();
            // The match is case-insensitive, but the colour value is taken from the original so
            // its case is kept. For "Color=#FF0000" the value is "#FF0000".
            if (lowerCased.StartsWith("color="))
            {
                createData = new ColorMetaData(metadata.Substring(6));
            }
            else if (lowerCased == "/color")
            {
                createData = new CloseColorMetaData();
            }
            else if (lowerCased == "b")
            {
                createData = new BoldMetaData();
            }
            else if (lowerCased == "/b")
            {
                createData = new CloseBoldMetaData();
            }
            else if (lowerCased.StartsWith("event="))
            {
                int eventID = -1;
                if (int.TryParse(metadata.Substring(6), out eventID))
                {
                    createData = new EventMetaData(eventID);
                }
            }
            else if (lowerCased.StartsWith("audio="))
            {
                int eventID = -1;
                if (int.TryParse(metadata.Substring(6), out eventID))
                {
                    createData = new AudioMetaData(eventID);
                }
            }
            else
            {
                return false;
            }

            if (!package.metaMappings.ContainsKey(index))
            {
                package.metaMappings.Add(index, new List<MetaData>());
            }
            package.metaMappings[index].Add(createData);
            return true;
        }

        #endregion Tag Creator
    }
}
