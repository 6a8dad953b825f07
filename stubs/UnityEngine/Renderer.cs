// Stand-in for Unity's UnityEngine.Renderer (keeps material, sorting and enabled; no drawing).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material sharedMaterialValue;
        private bool materialIsOwnCopy;

        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Renderer()
        {
        }

        public Material sharedMaterial
        {
            set
            {
                sharedMaterialValue = value;
                materialIsOwnCopy = false;
            }
        }

        public Material material
        {
            get
            {
                if (sharedMaterialValue != null && !materialIsOwnCopy)
                {
                    Material copy = new Material(sharedMaterialValue);
                    copy.name = sharedMaterialValue.name + " (Instance)";
                    sharedMaterialValue = copy;
                    materialIsOwnCopy = true;
                }
                return sharedMaterialValue;
            }
            set
            {
                sharedMaterialValue = value;
                materialIsOwnCopy = false;
            }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            materialIsOwnCopy = false;
        }
    }
}
