// Stand-in for Rewired's InputAction (an action defined in the input manager).
namespace Rewired
{
    public class InputAction
    {
        public int id { get; }
        public string name { get; }

        public InputAction(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
