// Stand-in for Firebase Invites (namespace Firebase.Invites). Firebase is not rebuilt here: sending
// completes with no invitation ids (nothing is sent), converting completes, and the receive events fire
// only when a test raises them through ReceiveInvite.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Invites
{
    public static class FirebaseInvites
    {
        public static event EventHandler<InviteReceivedEventArgs> InviteReceived;
        public static event EventHandler<EventArgs> InviteNotReceived;
        public static event EventHandler<InviteErrorReceivedEventArgs> ErrorReceived;

        static FirebaseInvites()
        {
            Engine.Resetting += () =>
            {
                InviteReceived = null;
                InviteNotReceived = null;
                ErrorReceived = null;
            };
        }

        public static Task<SendInviteResult> SendInviteAsync(Invite invite)
        {
            return Task.FromResult(new SendInviteResult());
        }

        public static Task ConvertInvitationAsync(string invitationId)
        {
            return Task.CompletedTask;
        }

        // Stand-in only: delivers an invite as the app would get it on start, for tests.
        public static void ReceiveInvite(InviteReceivedEventArgs e)
        {
            EventHandler<InviteReceivedEventArgs> handler = InviteReceived;
            if (handler != null) handler(null, e);
        }
    }

    public class Invite
    {
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string CallToActionText { get; set; }
        public Uri DeepLinkUrl { get; set; }
    }

    public class SendInviteResult
    {
        private readonly List<string> m_InvitationIds = new List<string>();

        public IEnumerable<string> InvitationIds { get { return m_InvitationIds; } }
    }

    public class InviteReceivedEventArgs : EventArgs
    {
        public InviteReceivedEventArgs(string invitationId, Uri deepLink)
        {
            InvitationId = invitationId;
            DeepLink = deepLink;
        }

        public string InvitationId { get; private set; }
        public Uri DeepLink { get; private set; }
    }

    public class InviteErrorReceivedEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }
}
