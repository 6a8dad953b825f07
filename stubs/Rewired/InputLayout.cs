// Stand-in for Rewired's InputLayout (a map layout defined in the input manager).
namespace Rewired
{
    public class InputLayout
    {
        public int id { get; }
        public string name { get; }

        public InputLayout(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
