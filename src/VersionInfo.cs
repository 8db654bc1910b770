/*
 * Asset storing the major, minor and build numbers and a free-form date string shown by
 * VersionView.
 */
using System;
using UnityEngine;

namespace LostInBardo
{
    [Serializable]
    public class VersionInfo : ScriptableObject
    {
        [SerializeField] public int Major;
        [SerializeField] public int Minor;
        [SerializeField] public int Build;
        [SerializeField] public String Date;
    }
}
