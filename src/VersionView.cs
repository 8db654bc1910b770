/*
 * Fills the menu's version and date labels from the VersionInfo asset loaded from Resources under
 * the name "Version". For example, Major 1, Minor 4 and Build 7 display as "v.1.4.7".
 */
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
    public class VersionView : MonoBehaviour
    {
        [SerializeField] Text _versionText;
        [SerializeField] Text _dateText;

        void Awake()
        {
            var versionInfo = Resources.Load("Version") as VersionInfo;
            _versionText.text = "v." + versionInfo.Major + '.' + versionInfo.Minor + '.' + versionInfo.Build;
            _dateText.text = versionInfo.Date;
        }

        public static string GetV()
        {
            return "1.1.2.3";
        }
    }
}
