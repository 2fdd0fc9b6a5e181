// Stand-in for I2 Localization (I2.Loc): shows a term, in the current language, in its game object's text.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        // The enabled Localize components of active game objects, for LocalizeAll.
        static readonly List<Localize> s_Active = new List<Localize>();

        string m_Term;

        /// <summary>The term shown; setting it re-localizes the text.</summary>
        public string Term
        {
            get { return m_Term; }
            set
            {
                m_Term = value;
                OnLocalize(true);
            }
        }

        internal static List<Localize> Active()
        {
            return new List<Localize>(s_Active);
        }

        void OnEnable()
        {
            if (!s_Active.Contains(this))
            {
                s_Active.Add(this);
            }
            OnLocalize(true);
        }

        // Again at Start, when the scene has added the text component as well.
        void Start()
        {
            OnLocalize(true);
        }

        void OnDisable()
        {
            s_Active.Remove(this);
        }

        /// <summary>
        /// Sets the text to the term's translation with its parameters filled. The stand-in always
        /// refreshes, so force changes nothing. A disabled Localize, or an unknown term, leaves the text.
        /// </summary>
        public void OnLocalize(bool force = false)
        {
            if (!isActiveAndEnabled || string.IsNullOrEmpty(m_Term))
            {
                return;
            }
            string text = LocalizationManager.GetTermTranslation(m_Term);
            if (text == null)
            {
                return;
            }
            text = LocalizationManager.ApplyParameters(text, GetComponent<LocalizationParamsManager>());
            SetText(text);
        }

        // Sets the public writable string property "text" of the first component that has one (the UI
        // text), found by reflection so that this library needn't know UnityEngine.UI.
        void SetText(string text)
        {
            foreach (Component component in GetComponents<Component>())
            {
                if (component == this)
                {
                    continue;
                }
                foreach (PropertyInfo property in component.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    MethodInfo setter = property.GetSetMethod();
                    if (property.Name == "text" && property.PropertyType == typeof(string) && setter != null && property.GetIndexParameters().Length == 0)
                    {
                        property.SetValue(component, text);
                        return;
                    }
                }
            }
        }
    }
}
