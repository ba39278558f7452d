/*
 * Types a dialogue line into a TextMeshPro label one character at a time on a timer. StartTyping
 * runs the tag parser, which removes recognised tags into MetaData keyed by text position. It then
 * swaps input-action tags for placeholder sprite tags and starts a timer that calls TypeLetter.
 * Each TypeLetter runs the metadata at the current index, appends one character or a whole button
 * sprite, and redraws the label with open tags closed and the untyped rest drawn in a transparent
 * color. It then schedules the next letter with a delay taken from the emotion's punctuation
 * timings. Skip and Complete type the rest at once. StartTyping resets all per-line state, so it
 * must run before the other calls.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace Sellaren.Dragon
{
    public class DialogueTextTyper : MonoBehaviour
    {
        public delegate void OnTypingEventHandler();

        /// <summary>
        /// Started fires once per line and Character fires once per TypeLetter call. Finished fires
        /// from Complete, and the two punctuation events bracket each pause after punctuation.
        /// </summary>
        public event OnTypingEventHandler OnTypingStarted;
        public event OnTypingEventHandler OnTypingCharacter;
        public event OnTypingEventHandler OnTypingFinished;
        public event OnTypingEventHandler OnTypingPunctuationPaused;
        public event OnTypingEventHandler OnTypingPunctuationResumed;

        [SerializeField]
        private TextMeshProUGUI m_text;

        [SerializeField]
        private float m_typeSpeed;

        /// <summary>
        /// Supplies the delay for each punctuation type. After StartTyping it is never null.
        /// </summary>
        private DialogueEmotion m_emotion;
        /// <summary>
        /// A new timer is made for each line. TypeLetter is its callback, and SetPause restarts it
        /// with the delay before the next letter.
        /// </summary>
        private GenericTimer m_timer;
        /// <summary>
        /// The text being typed, after PreParse has run. It can grow or shrink while typing
        /// whenever a sprite placeholder is swapped for the real button sprite text.
        /// </summary>
        private string m_workingString = string.Empty;
        /// <summary>
        /// The index in m_workingString of the character that the next TypeLetter call will type.
        /// </summary>
        private int m_textLength;
        /// <summary>
        /// The rich text typed so far, including the opening tags added by metadata.
        /// </summary>
        private string m_displayed;

        /// <summary>
        /// Color and bold openings that have not been closed yet, oldest first.
        /// </summary>
        [System.NonSerialized]
        public List<MetaData> m_metaStack;

        /// <summary>
        /// Comes from the parser. Each key is a character position in the parsed text at which its
        /// tags act.
        /// </summary>
        [System.NonSerialized]
        public Dictionary<int, List<MetaData>> m_metaMappings;

        [System.NonSerialized]
        public string m_parsedText;

        /// <summary>
        /// Matches any run from '&lt;' to the next '&gt;', so tags can be removed when comparing
        /// plain text.
        /// </summary>
        private Regex m_rawMatcher = new Regex("<([^>]+)>");

        private DragonInputManager inputManager;

        /// <summary>
        /// Action names in the order PreParse found them. Each sprite placeholder that gets typed
        /// removes one, so the order must match the placeholders from left to right.
        /// </summary>
        private Queue<string> m_spriteInfo;

        /// <summary>
        /// Starting this as true makes the first letter fire OnTypingPunctuationResumed.
        /// </summary>
        bool isPunctuationPause = false;
        string m_rawString;

        public void StartTyping(string text, DialogueEmotion emotion)
        {
            inputManager = DragonGlobalAccessor.DragonInputManager;
            m_displayed = string.Empty;
            m_metaStack = new List<MetaData>();
            DialogueTagParser.ParsePackage package = DialogueTagParser.ParseText(text);

            m_metaMappings = package.metaMappings;
            m_parsedText = package.parsedText;
            // Tags the parser does not recognise, such as input action names, stay in the parsed
            // text as literal "<name>" text. That is what PreParse looks for.
            m_workingString = PreParse(m_parsedText);
            isPunctuationPause = true;
            m_textLength = 0;
            if (emotion == null)
            {
                m_emotion = new DialogueEmotion();
            }
            else
            {
                m_emotion = emotion;
            }

            if (OnTypingStarted != null)
            {
                OnTypingStarted();
            }

            // The whole line with every tag removed. TypeLetter compares against it to tell when
            // only tags are left to type.
            m_rawString = ExtractRawText(m_parsedText);
            m_timer = new GenericTimer();
            // A zero first delay schedules the first letter straight away.
            m_timer.Start(0.0f, new Action(TypeLetter));
        }

        /// <summary>
        /// For In-Game Dialogue to handle events as they hit.
        /// </summary>
        /// <param name="text">The Raw Text from Google Doc</param>
        public void ParseAndExecuteEvents(string text)
        {
            // Fires only the metadata whose Type is Event, which covers both event and audio tags,
            // in the order the dictionary lists its keys. Nothing is typed, and color and bold
            // tags are ignored.
            DialogueTagParser.ParsePackage package = DialogueTagParser.ParseText(text);
            List<int> keys = new List<int>(package.metaMappings.Keys);
            for (int i=0; i < package.metaMappings.Count; i++)
            {
                for (int j=0; j < package.metaMappings[keys[i]].Count; j++)
                {
                    if (package.metaMappings[keys[i]][j].Type == MetaData.DataType.Event)
                    {
                        package.metaMappings[keys[i]][j].PerformOpen(ref m_displayed);
                    }
                }

            }
        }

        /// <summary>
        /// Restarts m_timer with the delay to wait before the next letter.
        /// </summary>
        private void SetPause(float duration)
        {
            m_timer.Start(duration);
        }

        #region Public Manipulators

        /// <summary>
        /// The timer is stopped first so it cannot call TypeLetter while Complete is typing the
        /// rest of the line.
        /// </summary>
        public void Skip()
        {
            TimerExecutor.Instance.Stop(m_timer);
            Complete();
        }

        public void Pause()
        {
            TimerExecutor.Instance.Pause(m_timer);
        }

        public void Unpause()
        {
            TimerExecutor.Instance.Unpause(m_timer);
        }

        /// <summary>
        /// Halts typing where it is. Unlike Skip, it neither finishes the text nor fires
        /// OnTypingFinished.
        /// </summary>
        public void Stop()
        {
            TimerExecutor.Instance.Stop(m_timer);
        }

        /// <summary>
        /// Clears only the label. The typing state is left as it was.
        /// </summary>
        public void Empty()
        {
            m_text.text = string.Empty;
        }

        #endregion Public Manipulators

        /// <summary>
        /// First appends each entry's opening tag to m_displayed (event and audio entries fire
        /// instead), then updates the stack. A close removes the most recent matching open and is
        /// ignored when there is none. For example, "&lt;b&gt;Hi&lt;/b&gt;" maps to {0:[Bold],
        /// 2:[CloseBold]}. At index 0, "&lt;b&gt;" is appended and Bold is pushed. At index 2,
        /// "&lt;/b&gt;" is appended and Bold is popped.
        /// </summary>
        private void PerformMetaAction(int index)
        {
            if (m_metaMappings.ContainsKey(index))
            {
                for (int i=0; i < m_metaMappings[index].Count; i++)
                {
                    m_metaMappings[index][i].PerformOpen(ref m_displayed);
                    switch (m_metaMappings[index][i].Type)
                    {
                        case MetaData.DataType.Irrelevant:
                            // do nothing
                            break;
                        case MetaData.DataType.ColorOpen:
                            m_metaStack.Add(m_metaMappings[index][i]);
                            break;
                        case MetaData.DataType.ColorClose:
                            for (int k = m_metaStack.Count - 1; k >= 0; k--)
                            {
                                if (m_metaStack[k].Type == MetaData.DataType.ColorOpen)
                                {
                                    m_metaStack.RemoveAt(k);
                                    break;
                                }
                            }
                            break;
                        case MetaData.DataType.BoldOpen:
                            m_metaStack.Add(m_metaMappings[index][i]);
                            break;
                        case MetaData.DataType.BoldClose:
                            for (int k = m_metaStack.Count - 1; k >= 0; k--)
                            {
                                if (m_metaStack[k].Type == MetaData.DataType.BoldOpen)
                                {
                                    m_metaStack.RemoveAt(k);
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds closing tags from the innermost to the outermost, so the label's markup stays
        /// balanced while tags are still open. A stack of [Color, Bold] gives
        /// "&lt;/b&gt;&lt;/color&gt;".
        /// </summary>
        private string CloseStacks()
        {
            string returnString = string.Empty;
            for (int i=m_metaStack.Count-1; i >= 0; i--)
            {
                m_metaStack[i].PerformClose(ref returnString);
            }
            return returnString;
        }

        private void TypeLetter()
        {
            if (OnTypingCharacter != null)
            {
                OnTypingCharacter();
            }

            if (isPunctuationPause && OnTypingPunctuationResumed != null)
            {
                isPunctuationPause = false;
                OnTypingPunctuationResumed();
            }

            // Metadata runs before the character is appended, so an opening tag comes before the
            // first character it styles.
            PerformMetaAction(m_textLength);
            string clippedString;

            // A "<" that does not start "<sprite" is typed as a plain character.
            if (m_workingString[m_textLength] == '<')
            {
                // Near the end of the line, fewer than seven characters may remain from '<'.
                string spriteCheck = m_workingString.Substring(m_textLength, Math.Min(7, m_workingString.Length - m_textLength));
                if (spriteCheck == "<sprite")
                {
                    string sprite = string.Empty;
                    // Finds the end of the placeholder tag so that the whole tag can be removed in
                    // one step.
                    for (int i=m_textLength + 7; i < m_workingString.Length; i++)
                    {
                        if (m_workingString[i] == '>')
                        {
                            sprite = m_workingString.Substring(m_textLength, (i + 1) - m_textLength);
                            break;
                        }
                    }

                    string ps3Information = GetPreParseInformation();
                    string typedSoFar = m_workingString.Substring(0, m_textLength);
                    string instruction2 = m_workingString.Substring(m_textLength + sprite.Length, m_workingString.Length - (m_textLength + sprite.Length));
                    m_workingString = string.Format("{0}{1}{2}", typedSoFar, ps3Information, instruction2);

                    m_displayed += ps3Information;

                    clippedString = m_workingString.Substring(m_textLength + ps3Information.Length, m_workingString.Length - (m_textLength + ps3Information.Length));
                    // The step is one less than the inserted length because the normal step of one
                    // further down makes up the rest, so the next call starts just after the
                    // sprite.
                    m_textLength += ps3Information.Length - 1;
                }
                else
                {
                    m_displayed += m_workingString[m_textLength];
                    clippedString = m_workingString.Substring(m_textLength + 1, m_workingString.Length - (m_textLength + 1));
                }
            }
            else
            {
                m_displayed += m_workingString[m_textLength];
                clippedString = m_workingString.Substring(m_textLength + 1, m_workingString.Length - (m_textLength + 1));
            }

            // The rest of the line is still rendered, but inside a fully transparent color tag, so
            // it takes up its space without being seen.
            m_text.text = string.Format("{0}{1}{2}{3}{4}", m_displayed, CloseStacks(), "<color=#00000000>", clippedString, "</color>");

            // When this is not the last character, the next letter is scheduled. On the last
            // character, metadata at index Length runs any tags that come after the final
            // character, and then Complete fires the finishing events.
            if (m_textLength < m_workingString.Length - 1)
            {
                // The type comes from the character that was just typed.
                DialogueEmotion.PunctuationType type = GetPunctuationType(m_workingString, m_textLength);

                // Once the typed text without tags equals the full line without tags, only tags
                // are left, so no delay is waited.
                float duration = m_rawString == ExtractRawText(m_displayed) ? 0.0f : m_emotion.GetDelay(type);

                // While confirm is held, the delay is divided by the executor's Acceleration.
                if (inputManager.confirmIsPressed)
                {
                    duration /= DialogueExecutor.Instance.Acceleration;
                }

                SetPause(duration);
                // Only punctuation fires the paused event. Setting the flag makes the next letter
                // fire the resumed event.
                if (type != DialogueEmotion.PunctuationType.None && OnTypingPunctuationPaused != null)
                {
                    isPunctuationPause = true;
                    OnTypingPunctuationPaused();
                }
                m_textLength++;
            }
            else
            {
                PerformMetaAction(m_workingString.Length);
                m_textLength++;
                Complete();
            }
        }

        /// <summary>
        /// Removes every "&lt;...&gt;" match. For example, "&lt;b&gt;Hi&lt;/b&gt;" becomes "Hi".
        /// </summary>
        private string ExtractRawText(string sourceString)
        {
            MatchCollection matches = m_rawMatcher.Matches(sourceString);

            string rawString = sourceString;
            foreach(Match match in matches)
            {
                rawString = rawString.Replace(match.Groups[0].Value, string.Empty);
            }
            return rawString;
        }

        //This is only per Google Doc line, so can't handle stripping out the sprite tags per language ebeing different.
        private string PreParse(string text) {
            string parseText = text;
            m_spriteInfo = new Queue<string>();

            //Since PS3's just arrive as TMPro tags we can just parse them out.
            for(int i=0;i< text.Length;i++) {
                if(text[i]== '<') {
                    int j = i + 1;
                    string tag = string.Empty;
                    for (j = i+1;j<text.Length;j++) {
                        if(text[j] == '>') {
                          tag = text.Substring(i+1, j - (i+1));
                          break;
                        }
                    }

                    FieldInfo[] fields = typeof(RewiredConsts.Action).GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    for(int f=0;f<fields.Length;f++) {
                        if(fields[f].Name == tag) {
                            m_spriteInfo.Enqueue(tag);
                            parseText = parseText.Replace(string.Format("<{0}>", tag), "<sprite=\"TRANSPARENTBUTTONSHEET\" index=0>");
                            break;
                        }
                    }
                }
            }

            return parseText;
        }

        /// <summary>
        /// Dequeue throws InvalidOperationException if there are more placeholders than queued
        /// names.
        /// </summary>
        private string GetPreParseInformation() {
            string tag = m_spriteInfo.Dequeue();
            return GetPreParseInformation(tag);
        }

        /// <summary>
        /// Reads the named field's constant value as an int and asks the input manager for the
        /// sprite text of that action. If no field matches, the action name itself is returned.
        /// </summary>
        private string GetPreParseInformation(string action) {
            FieldInfo[] fields = typeof(RewiredConsts.Action).GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            for(int f=0;f<fields.Length;f++) {
                if(fields[f].Name == action) {
                    int num = (int) fields[f].GetRawConstantValue();
                    string sprite = GlobalAccessor.InputManager.GetButtonSpriteFromAction(num);
                    return sprite;
                }
            }

            return action;
        }

        /// <summary>
        /// Types every character except the last straight away. The timer is stopped after each one
        /// because TypeLetter schedules the next letter.
        /// </summary>
        private void Complete()
        {
            while(m_textLength < m_workingString.Length-1)
            {
                TypeLetter();
                m_timer.Stop();
            }

            // Typing the last character calls Complete again through TypeLetter. The early return
            // makes sure the finishing events fire from that inner call only.
            if (m_textLength == m_workingString.Length - 1)
            {
                // Typing the final character runs trailing tags and completes the line.
                TypeLetter();
                return;
            }

            if (OnTypingFinished != null)
            {
                OnTypingFinished();
            }
            // The line ends by firing both Finished and PunctuationPaused.
            if (OnTypingPunctuationPaused != null)
            {
                OnTypingPunctuationPaused();
            }
        }

        /// <summary>
        /// Commas, '!', '?' and '.' are the only characters that map to a pause type. For dots: a
        /// dot followed by another dot gives None, and a dot after two dots gives Ellipses. In
        /// "Wait...", the dots at indexes 4 and 5 give None and the dot at index 6 gives Ellipses.
        /// The check index &gt; 1 keeps index - 2 from going negative.
        /// </summary>
        private DialogueEmotion.PunctuationType GetPunctuationType(string text, int index)
        {
            char current = text[index];

            if (current == ',')
            {
                return DialogueEmotion.PunctuationType.Comma;
            }
            else if (current == '!')
            {
                return DialogueEmotion.PunctuationType.Exclamation;
            }
            else if (current == '?')
            {
                return DialogueEmotion.PunctuationType.Question;
            }
            else if (current == '.')
            {
                if (index <  text.Length -1 && text[index + 1] == '.')
                {
                    return DialogueEmotion.PunctuationType.None;
                }
                else if (index > 1 && text[index - 2] == '.' && text[index - 1] == '.')
                {
                    return DialogueEmotion.PunctuationType.Ellipses;
                }
                
                return DialogueEmotion.PunctuationType.FullStop;
            }

            return DialogueEmotion.PunctuationType.None;
        }
    }
}
