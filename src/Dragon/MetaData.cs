/*
 * Tag actions that the parser attaches to text positions for the typer to run. Each subclass
 * reports a DataType. PerformOpen either appends its opening rich-text tag or fires an executor
 * event, and PerformClose appends the closing tag used when the typer closes tags that are still
 * open. The typer pushes ColorOpen and BoldOpen entries onto its stack and pops them on ColorClose
 * and BoldClose, so each Type must match its tag. Both event and audio tags report Event, so any
 * code that filters on Event handles both.
 */
namespace Sellaren.Dragon
{
    public abstract class MetaData
    {
        public enum DataType
        {
            Irrelevant,
            ColorOpen,
            ColorClose,
            BoldOpen,
            BoldClose,
            Event
        }

        /// <summary>
        /// The typer switches on this value to push and pop its stack of open tags, and
        /// ParseAndExecuteEvents filters on it.
        /// </summary>
        public abstract DataType Type { get; }

        public abstract void PerformOpen(ref string source);

        public abstract void PerformClose(ref string source);
    }

    public class ColorMetaData : MetaData
    {
        /// <summary>
        /// The text after "color=" as written in the tag. It is not checked.
        /// </summary>
        private string m_color;

        public ColorMetaData(string color)
        {
            m_color = color;
        }

        public override DataType Type
        {
            get { return DataType.ColorOpen; }
        }

        public override void PerformOpen(ref string source)
        {
            source += string.Format("<color={0}>", m_color);
        }

        public override void PerformClose(ref string source)
        {
            source += "</color>";
        }
    }

    /// <summary>
    /// Both methods append "&lt;/color&gt;". In the shown code, close entries are never added to
    /// the typer's stack, so PerformClose is not reached from CloseStacks.
    /// </summary>
    public class CloseColorMetaData : MetaData
    {
        public override DataType Type
        {
            get { return DataType.ColorClose; }
        }

        public override void PerformOpen(ref string source)
        {
            source += "</color>";
        }

        public override void PerformClose(ref string source)
        {
            source += "</color>";
        }
    }

    public class BoldMetaData : MetaData
    {
        public override DataType Type
        {
            get { return DataType.BoldOpen; }
        }

        public override void PerformOpen(ref string source)
        {
            source += "<b>";
        }

        public override void PerformClose(ref string source)
        {
            source += "</b>";
        }
    }

    /// <summary>
    /// Like CloseColorMetaData, both methods append the same closing tag, and the typer never
    /// places this entry on its stack.
    /// </summary>
    public class CloseBoldMetaData : MetaData
    {
        public override DataType Type
        {
            get { return DataType.BoldClose; }
        }

        public override void PerformOpen(ref string source)
        {
            source += "</b>";
        }

        public override void PerformClose(ref string source)
        {
            source += "</b>";
        }
    }

    public class EventMetaData : MetaData
    {
        private int m_eventID;

        public EventMetaData(int eventID)
        {
            m_eventID = eventID;
        }

        public override DataType Type
        {
            get { return DataType.Event; }
        }

        /// <summary>
        /// Leaves the string unchanged and fires the event when its text position is typed, or when
        /// ParseAndExecuteEvents runs.
        /// </summary>
        public override void PerformOpen(ref string source)
        {
            DialogueExecutor.Instance.FireEvent(m_eventID);
        }

        public override void PerformClose(ref string source)
        {
        }
    }

    public class AudioMetaData : MetaData
    {
        private int m_audioID;

        public AudioMetaData(int audioID)
        {
            m_audioID = audioID;
        }

        /// <summary>
        /// Reporting Event means ParseAndExecuteEvents plays audio tags as well as event tags.
        /// </summary>
        public override DataType Type
        {
            get { return DataType.Event; }
        }

        public override void PerformOpen(ref string source)
        {
            DialogueExecutor.Instance.FireAudioEvent(m_audioID);
        }

        public override void PerformClose(ref string source)
        {
        }
    }
}
