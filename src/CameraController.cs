using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Keeps the main camera on a target, the player from the start. The camera sits 4 units
    /// above the target and keeps its own depth.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public const float HeightOffset = 4f;

        private Transform _target;
        private bool _targetSet;

        /// <summary>
        /// A null target stops following; the camera stays where it is.
        /// </summary>
        public void SetTarget(Transform target)
        {
            _target = target;
            _targetSet = true;
        }

        void Start()
        {
            // A target given before Start is kept.
            if (!_targetSet && GameManager.PlayerController != null)
                SetTarget(GameManager.PlayerController.transform);
        }

        /// <summary>
        /// Runs after every Update, so the camera uses the position the target has this frame.
        /// </summary>
        void LateUpdate()
        {
            Camera camera = Camera.main;
            if (_target == null || camera == null)
                return;

            Vector3 position = _target.position;
            camera.transform.position = new Vector3(position.x, position.y + HeightOffset, camera.transform.position.z);
        }
    }
}
