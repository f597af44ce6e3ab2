/*
 * Sends requests with a Japanese Accept-Language header, running each one as a coroutine on Core.I
 * and passing the finished WWW to a callback. Success and failure are only logged here, so the
 * callback gets the WWW in both cases and has to check its error itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cymemex.Framework
{
    public class Http
    {
        public Http()
        {
        }

        public void Connect(string url, Action<WWW> complete)
        {
            Core.I.StartCoroutine(Get(url, null, complete));
        }

        public void Connect(string url, WWWForm form, Action<WWW> complete)
        {
            Core.I.StartCoroutine(Get(url, form, complete));
        }

        private IEnumerator Get(string url, WWWForm form, Action<WWW> complete)
        {
            
            Dictionary<string, string> header = new Dictionary<string, string>();
           
            header.Add("Accept-Language", "ja");

            // With a null body WWW sends a GET; with form data it sends a POST.
            using (WWW www = new WWW(url, form == null ? null : form.data, header))
            {
                yield return www;
                if (www.error == null)
                {
                    Debug.Log("Success : " + www.url);
                    Debug.Log(www.text);
                }
                else
                {
                    Debug.Log("Failure");
                    Debug.Log(www.url + " / " + www.error);
                }
                // ビルトインのProgressBarが0.0 -> 0.9? -> 1.0となってしまうので、コネクト終了後フレームの終わりを待ってからコールバックを返す
                yield return new WaitForEndOfFrame();

                if (complete != null)
                {
                    // The callback runs inside the using block, so the WWW is disposed as soon as
                    // it returns and must not be kept for later.
                    complete.Invoke(www);
                }
            }
        }
    }
}
