using Photon.Pun;
using UnityEngine;

namespace FortnitePirateToken.Runtime
{
    /// <summary>Marks the token prefab.</summary>
    internal sealed class TokenMarker : MonoBehaviour
    {
    }

    /// <summary>
    ///     Plays the found animation once a player first picks up the token; in multiplayer the
    ///     master client tells everyone to play it.
    /// </summary>
    internal sealed class TokenReveal : MonoBehaviourPun
    {
        private PhysGrabObject _grabObject;
        private bool _found;
        private bool _reported;

        private void Awake()
        {
            _grabObject = GetComponent<PhysGrabObject>();
        }

        private void Update()
        {
            // _reported makes each client send at most one request, on its first local grab.
            if (_reported || _grabObject == null || !_grabObject.grabbedLocal)
                return;

            _reported = true;
            // Without multiplayer or a network ID, the animation plays locally. Otherwise the
            // master client decides and tells everyone, itself included, to play it; Found ignores
            // any repeats.
            if (!SemiFunc.IsMultiplayer() || photonView == null || photonView.ViewID == 0)
                Found();
            else
                photonView.RPC(nameof(RequestFoundRPC), RpcTarget.MasterClient);
        }

        private void Found()
        {
            if (_found)
                return;
            _found = true;
            FoundAnimation.Play();
        }

        [PunRPC]
        private void RequestFoundRPC()
        {
            if (_found)
                return;
            photonView.RPC(nameof(PlayFoundRPC), RpcTarget.All);
        }

        [PunRPC]
        private void PlayFoundRPC()
        {
            Found();
        }
    }
}
