/*
 * Posts the text of an input field as a form field named "feedback" to a configured address, then
 * closes the feedback panel. Mouse callbacks set _mouseOver to false while the pointer is over
 * this object and to true otherwise. Update uses that flag to close the panel on clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
    public class FeedbackSender : MonoBehaviour
    {
        [SerializeField]
        private InputField _input;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private string _url = "http://203.0.113.10:3000/newfeedback";

        private bool _mouseOver;

        public void SendEmail()
        {
            // Missing or empty text sends nothing.
            if (_input == null || string.IsNullOrEmpty(_input.text))
                return;

            StartCoroutine(Request());
        }

        void OnEnable()
        {
            _mouseOver = true;
            _input.text = string.Empty;
            _button.enabled = true;
        }

        void Update()
        {
            // The && terms group first. So a right click always closes the panel, while a left
            // click closes it only when the object is active and the pointer is away from it.
            if (gameObject.activeSelf && !_mouseOver && Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                GameManager.InterfaceManager.ToggleFeedback(false);
            }
        }

        IEnumerator Request()
        {
            // The button stays disabled while the request is pending, so it can't be sent twice;
            // OnEnable turns it back on.
            _button.enabled = false;
            WWWForm form = new WWWForm();
            form.AddField("feedback", _input.text);
            WWW www = new WWW(_url, form);
            yield return www;
            // The panel closes once the request completes, whatever the response.
            GameManager.InterfaceManager.ToggleFeedback(false);
        }

        void OnMouseOver()
        {
            _mouseOver = false;
        }

        void OnMouseExit()
        {
            _mouseOver = true;
        }
    }
}
