// Stand-in for I2 Localization (I2.Loc): the {[NAME]} parameter values for the Localize of its game object.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        // Replaced, never changed in place, so that a copy made by Instantiate keeps its own values.
        Dictionary<string, string> m_Params = new Dictionary<string, string>();

        /// <summary>Sets the parameter's value and, if localize, re-localizes this object's Localize.</summary>
        public void SetParameterValue(string paramName, string value, bool localize = true)
        {
            var copy = new Dictionary<string, string>(m_Params);
            copy[paramName] = value;
            m_Params = copy;
            if (localize)
            {
                Localize target = GetComponent<Localize>();
                if (target != null)
                {
                    target.OnLocalize(true);
                }
            }
        }

        public string GetParameterValue(string paramName)
        {
            string value;
            return paramName != null && m_Params.TryGetValue(paramName, out value) ? value : null;
        }
    }
}
