// Stand-in for the Rewired input package: an action of the input setup (id and name).
namespace Rewired
{
    public class InputAction
    {
        private readonly int m_id;
        private readonly string m_name;

        public InputAction(int id, string name)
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
    }
}
