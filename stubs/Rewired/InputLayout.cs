// Stand-in for Rewired's InputLayout (a map layout defined in the input manager).
namespace Rewired
{
    public class InputLayout
    {
        public int id { get; }

        public InputLayout(int id)
        {
            this.id = id;
        }
    }
}
