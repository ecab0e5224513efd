/*
 * Repeatedly posts a presence heartbeat to one URL that is built once from the server, ids, a time
 * value and the interval. Start runs a coroutine on the owning MonoBehaviour that loops while
 * keepRunning is set. Stop only clears the flag, so the loop ends at its next check, after any
 * request and wait already in progress. Each error-free request is followed by a recovery check on
 * the Pubnub subscription manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TalreRia
{
    public class Heartbeat
    {
        //======================================
        // Consts
        //======================================

        private const string acceptHeader               = "application/json";

        //======================================
        // Private vars
        //======================================

        private MonoBehaviour owner;
        private string server;
        private float secondsInterval;
        private bool keepRunning;
        private long cid;
        private string pid = "NOTSET";
        private string endpoint;

        //======================================
        // Public methods
        //======================================

        public Heartbeat(MonoBehaviour owner, string server, long cid, string pid, long gt, float secondsInterval)
        {
            this.owner = owner;
            this.server = server;
            this.cid = cid;
            this.pid = pid;
            this.secondsInterval = secondsInterval;

            // The server is joined without a separator, so it must end with a slash. With cid 7,
            // pid abc, gt 9 and interval 30, the text after the server is
            // presence/heartbeat/7/abc/9/30.
            endpoint = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", this.server, "presence/heartbeat/", this.cid, "/", this.pid, "/", gt, "/", this.secondsInterval);
        }

        public void Start()
        {
            keepRunning = true;
            owner.StartCoroutine(SendHeartbeat());
        }

        public void Stop()
        {
            keepRunning = false;
        }

        //======================================
        // Private methods
        //======================================

        private IEnumerator SendHeartbeat()
        {
            // The form and its headers are built once and reused for every beat. Its single field
            // gives each request post data to send.
            WWWForm _form = new WWWForm();
            _form.AddField("x", "y");
            Dictionary<string, string> _postHeader = _form.headers;
            while (keepRunning)
            {
                WWW request = new WWW(endpoint, _form.data, _postHeader);
                yield return request;

                if (!string.IsNullOrEmpty(request.error))
                {
                    Debug.LogError("ERROR sending Heartbeat: " + request.error);
                }
                else
                {
                    SingletonMonoBehaviour<PubnubSubscriptionManager, CreateOnRequest>.instance.CheckForRecovery();
                }

                // The wait comes after the response, so beats are spaced by the interval plus the
                // request time.
                yield return new WaitForSeconds(secondsInterval);
            }
        }

    }
}
