using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A player in the network lobby. The local one sends UserInfo.UserName and SkinID to the server,
/// which hands them on to the other side; there they are shown as the enemy's. Once the other player
/// is known and the pre-match countdown has run, the local player is ready to begin.
/// </summary>
public class LobbyPlayer : NetworkLobbyPlayer
{
    public LobbySystemNotofier m_lobbyNotifier;

    [SyncVar(hook = "OnUserName")]
    public string m_userName = string.Empty;
    [SyncVar(hook = "OnSkinID")]
    public int m_skinID = -1;

    static LobbyPlayer()
    {
        RegisterCommandDelegate(typeof(LobbyPlayer), "CmdSetUserInfo", (obj, reader) => ((LobbyPlayer)obj).CmdSetUserInfo(reader.ReadString(), (int)reader.ReadPackedUInt32()));
    }

    public override void OnClientEnterLobby()
    {
        if (isLocalPlayer)
        {
            if (m_lobbyNotifier.OnPlayerNameSet != null)
                m_lobbyNotifier.OnPlayerNameSet(UserInfo.UserName);
            NetworkWriter writer = new NetworkWriter();
            writer.Write(UserInfo.UserName);
            writer.WritePackedUInt32((uint)UserInfo.SkinID);
            SendCommandInternal("CmdSetUserInfo", writer);
            StartCoroutine(ReadyAfterCountdown());
            return;
        }

        if (m_lobbyNotifier.OnPlayerJoitWait != null)
            m_lobbyNotifier.OnPlayerJoitWait(true);
        // An enemy already in the lobby brings its name and skin with it.
        if (m_skinID >= 0)
            OnSkinID(m_skinID);
        if (m_userName != string.Empty)
            OnUserName(m_userName);
    }

    [Command]
    private void CmdSetUserInfo(string userName, int skinID)
    {
        m_userName = userName;
        m_skinID = skinID;
    }

    private void OnUserName(string userName)
    {
        if (!isLocalPlayer && m_lobbyNotifier.OnEnemyNameSet != null)
            m_lobbyNotifier.OnEnemyNameSet(userName);
    }

    private void OnSkinID(int skinID)
    {
        if (!isLocalPlayer && m_lobbyNotifier.OnEnemySkin != null)
            m_lobbyNotifier.OnEnemySkin(skinID);
    }

    private IEnumerator ReadyAfterCountdown()
    {
        while (!System.Array.Exists(FindObjectsOfType<LobbyPlayer>(), p => !p.isLocalPlayer && p.m_userName != string.Empty))
            yield return null;
        yield return new WaitForSeconds(UserInfo.PrematchCountdown);
        if (m_lobbyNotifier.OnStartGameWait != null)
            m_lobbyNotifier.OnStartGameWait(true);
        SendReadyToBeginMessage();
    }
}
