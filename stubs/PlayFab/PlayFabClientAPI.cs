// Stand-in for the PlayFab client SDK: the client calls the scripts make. Each call is run at once by the
// in-process server stand-in (PlayFab.Server.PlayFabServerStandIn) and answered on a later frame of the
// engine loop, through its success or its error callback, like a web request.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Server;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static List<Action> pending = new List<Action>();

        /// <summary>PlayFab id of the player signed in by the last login or registration.</summary>
        static string signedInPlayFabId;

        public static void LoginWithPlayFab(LoginWithPlayFabRequest _request, Action<LoginResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.Login(_request, out signedInPlayFabId), _success, _error, false);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest _request, Action<RegisterPlayFabUserResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.Register(_request, out signedInPlayFabId), _success, _error, false);
        }

        public static void UpdateUserData(UpdateUserDataRequest _request, Action<UpdateUserDataResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.UpdateUserData(signedInPlayFabId, _request), _success, _error);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest _request, Action<GetUserDataResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.GetUserReadOnlyData(signedInPlayFabId, _request), _success, _error);
        }

        public static void GetStoreItems(GetStoreItemsRequest _request, Action<GetStoreItemsResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.GetStoreItems(_request), _success, _error);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest _request, Action<ValidateGooglePlayPurchaseResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.ValidateGooglePlayPurchase(signedInPlayFabId, _request), _success, _error);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest _request, Action<ValidateIOSReceiptResult> _success, Action<PlayFabError> _error)
        {
            Answer<ValidateIOSReceiptResult>(() => throw PlayFabServerStandIn.ReceiptRefused(), _success, _error);
        }

        public static void RestoreIOSPurchases(RestoreIOSPurchasesRequest _request, Action<RestoreIOSPurchasesResult> _success, Action<PlayFabError> _error)
        {
            Answer<RestoreIOSPurchasesResult>(() => throw PlayFabServerStandIn.ReceiptRefused(), _success, _error);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest _request, Action<ExecuteCloudScriptResult> _success, Action<PlayFabError> _error)
        {
            Answer(() => PlayFabServerStandIn.ExecuteCloudScript(signedInPlayFabId, _request), _success, _error);
        }

        /// <summary>
        /// The server runs the call now, as a request reaches it even if the app closes next; on
        /// the next frame the success callback gets its result, or the error callback gets the
        /// PlayFabError it threw.
        /// </summary>
        static void Answer<T>(Func<T> _serve, Action<T> _success, Action<PlayFabError> _error, bool _needsLogin = true)
        {
            T result = default(T);
            PlayFabError failed = null;
            try
            {
                if (_needsLogin && string.IsNullOrEmpty(signedInPlayFabId))
                {
                    throw new PlayFabServerStandIn.Failure(PlayFabErrorCode.NotAuthenticated, "Not signed in.");
                }
                result = _serve();
            }
            catch (PlayFabServerStandIn.Failure failure)
            {
                failed = failure.Error;
            }
            pending.Add(() =>
            {
                if (failed != null)
                    _error?.Invoke(failed);
                else
                    _success?.Invoke(result);
            });

            // Subscribing again each time keeps the queue drained even if the host was reset.
            EngineHost.BeforeUpdate -= DrainPending;
            EngineHost.BeforeUpdate += DrainPending;
        }

        /// <summary>Answers the calls made before this frame; calls made while answering wait a frame.</summary>
        static void DrainPending()
        {
            List<Action> answers = new List<Action>(pending);
            pending.Clear();
            foreach (Action answer in answers)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogError("PlayFab callback threw: " + e);
                }
            }
        }
    }
}
