using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    // Delegates
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
