using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Sits on the dragged-item image; plays the combine effect when two items make a new one.
    /// </summary>
    public class playInventoryCombineFX : MonoBehaviour
    {
        public ParticleSystem combineFx;

        public void startCombineFx()
        {
            if (combineFx != null)
                combineFx.Play();
        }
    }
}
