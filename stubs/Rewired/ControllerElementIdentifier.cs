// Stand-in for the Rewired input package: identifies one button or axis of a controller.
namespace Rewired
{
    public class ControllerElementIdentifier
    {
        private readonly int m_id;
        private readonly string m_name;

        public ControllerElementIdentifier(int id, string name)
        {
            m_id = id;
            m_name = name;
        }

        public int id
        {
            get { return m_id; }
        }

        public string name
        {
            get { return m_name; }
        }

        public override string ToString()
        {
            return m_name + " (" + m_id + ")";
        }
    }
}
