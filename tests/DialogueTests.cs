using System.Collections.Generic;
using Sellaren.Dragon;
using Xunit;

namespace Dragon.Tests
{
    public class DialogueTests : EngineTest
    {
        [Fact]
        public void ASheetConversationPlaysItsFirstSubDialogueThenTheBranchThePlayerPicks()
        {
            Assert.Null(DialogueLibrary.GetDialogue("DLG_NO_SUCH_ROWS"));

            Dialogue dialogue = DialogueLibrary.GetDialogue("DLG_HH_INTRO");
            Assert.Equal(new List<string> { "HUMAN_PLAYER", "DRAGON_PLAYER", "ELDER" }, dialogue.Participants);
            Assert.Equal(3, dialogue.SubDialogueCount);

            dialogue.Initialize();
            var lines = new List<string>();
            DialogueNode node;
            while ((node = dialogue.GetNextNode()) != null)
            {
                lines.Add(node.TextID + "/" + node.PortraitLocation);
                if (node.Branch)
                {
                    // The second option, whose link is sub-dialogue 2.
                    dialogue.SelectOption(1);
                }
            }
            Assert.Equal(new[] { "TID_DLG_HH_INTRO_01/Left", "TID_DLG_HH_INTRO_02/Right", "TID_DLG_HH_INTRO_03/Default", "TID_DLG_HH_INTRO_05/Default" }, lines);
            Assert.True(dialogue.Finished);

            // Playing it again starts over from the first line.
            dialogue.Initialize();
            Assert.Equal("TID_DLG_HH_INTRO_01", dialogue.PeekNextNode().TextID);
        }

        [Fact]
        public void TagsLeaveTheVisibleTextAndAreKeyedAtTheLetterTheyActOn()
        {
            DialogueTagParser.ParsePackage package = DialogueTagParser.ParseText("Hi <COLOR=#FF0000>you</color><event=2>! <b>Go</b><ACCEPT>");

            Assert.Equal("Hi you! Go<ACCEPT>", package.parsedText);
            Assert.Equal(new[] { 3, 6, 8, 10 }, new List<int>(package.metaMappings.Keys).ToArray());
            Assert.Equal(MetaData.DataType.ColorOpen, package.metaMappings[3][0].Type);
            string open = string.Empty;
            package.metaMappings[3][0].PerformOpen(ref open);
            Assert.Contains("#FF0000", open);
            Assert.Equal(new[] { MetaData.DataType.ColorClose, MetaData.DataType.Event }, package.metaMappings[6].ConvertAll(m => m.Type).ToArray());
            Assert.Equal(MetaData.DataType.BoldOpen, package.metaMappings[8][0].Type);
            Assert.Equal(MetaData.DataType.BoldClose, package.metaMappings[10][0].Type);
        }
    }
}
