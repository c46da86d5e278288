// Stands in for UnityEngine.UI (uGUI): the widgets src/ reads and writes; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        bool m_IsOn;
        // The scene's On Value Changed: the handler of m_Target that takes this toggle (Placeholders.OnValueChanged).
        internal Component m_Target;
        internal string m_Handler = "";

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) { return; }
                m_IsOn = value;
                if (m_Target) { m_Target.GetType().GetMethod(m_Handler).Invoke(m_Target, new object[] { this }); }
            }
        }

        public void SetIsOnWithoutNotify(bool value) { m_IsOn = value; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
