/*
 * An asset holding named sets of colors, where each set also keeps a list of descriptions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
    public class ScenarioEditorSettings : ScriptableObject
    {
        public List<ColorSettings> Settings = new List<ColorSettings>();
    }

    [System.Serializable]
    public class ColorSettings
    {
        public string Name;

        public List<Color> Colors;
        public List<string> Descriptions;
    }
}
