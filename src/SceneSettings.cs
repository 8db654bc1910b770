/*
 * Scene-level configuration: where the player spawns depending on the scene they came from, a
 * default spawn point, and how long the fade out lasts. As a Saveable, it also records whether the
 * fade overlay was less than fully opaque at save time. On load, it starts a fade out unless the
 * saved entry says false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
    public class SceneSettings : Saveable
    {
        private const string NoFadeKey = "noFade";

        [Serializable]
        public struct SpawnPoint
        {
            public string FromScene;
            public Transform SpawnPosition;
        }

        [Header("Настройки спавн-поинтов")]
        [SerializeField, Space] SpawnPoint[] _spawnPoints;
        [SerializeField] Transform _defaultSpawnPoint;
        [Header("Время выхода из фейда (<0 - никогда)")]
        [SerializeField] float _fadeOutTime = 0.4f;

        public float FadeOutTime { get { return _fadeOutTime; } }
        public Transform DefaultSpawnPoint { get { return _defaultSpawnPoint; } }

        public List<SpawnPoint> SpawnPoints
        {
            // Returns a new list on each call, so changes to it do not touch the serialized array.
            get { return _spawnPoints.ToList(); }
        }

        public override SaveValues OnSave()
        {
            var values = new SaveValues(name);
            // True when the fade overlay's alpha is below 1, that is, when it is not fully
            // covering the screen.
            values.AddBool(NoFadeKey, GameManager.InterfaceManager.Fade.Alpha < 1f);
            
            return values;
        }


        public override void OnLoad(SaveValues values)
        {
            // A missing key counts as true, so saves without this entry still fade out.
            if(!values.Bools.ContainsKey(NoFadeKey) || values.Bools[NoFadeKey])
                GameManager.InterfaceManager.Fade.Fade(FadeInOut.FadeDirection.Out, false);
        }
    }
}
