// Stand-in for Unity's UnityEngine.UI.Dropdown (a list of options, the chosen index and its caption; no popup is drawn).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> optionList = new List<OptionData>();
        private int valueIndex;

        public Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public Dropdown()
        {
        }

        public List<OptionData> options
        {
            get { return optionList; }
        }

        public int value
        {
            get { return valueIndex; }
            set
            {
                if (value == valueIndex || optionList.Count == 0)
                {
                    return;
                }
                valueIndex = Mathf.Clamp(value, 0, optionList.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(valueIndex);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = valueIndex >= 0 && valueIndex < optionList.Count ? optionList[valueIndex].text : "";
            }
        }

        protected internal override void OnCloned(Component original)
        {
            base.OnCloned(original);
            List<OptionData> copies = new List<OptionData>();
            foreach (OptionData option in optionList)
            {
                copies.Add(new OptionData(option.text));
            }
            optionList = copies;
            onValueChanged = new DropdownEvent();
        }
    }
}
