// Stand-in for the Rewired input package: identifies one button or axis of a controller.
namespace Rewired
{
    public class ControllerElementIdentifier
    {
        private readonly int m_id;
        private readonly string m_name;

        public int id
        {
            get { return m_id; }
        }

        public override string ToString()
        {
            return m_name + " (" + m_id + ")";
        }
    }
}
