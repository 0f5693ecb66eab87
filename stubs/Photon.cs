// Stand-in for Photon PUN's networking side that the plugin calls: a PhotonView whose RPC runs the
// [PunRPC] method on this machine when the target includes it, and records what it sends. Nothing
// crosses a network; the host sets whether this machine is in a room and is the master client.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public static class PhotonNetwork
    {
        public static bool InRoom { get; set; }
        public static bool IsMasterClient { get; set; }
    }

    public sealed class PhotonView : MonoBehaviour
    {
        public int ViewID { get; set; }

        /// <summary>Every call sent through this view, whoever it was for.</summary>
        public List<(string method, RpcTarget target, object[] parameters)> sent = new List<(string, RpcTarget, object[])>();

        internal override void OnCloned() => sent = new List<(string, RpcTarget, object[])>();

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            sent.Add((methodName, target, parameters));
            if (target == RpcTarget.Others || (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient)) return;
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                var method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && method.IsDefined(typeof(PunRPC))) method.Invoke(behaviour, parameters);
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}
