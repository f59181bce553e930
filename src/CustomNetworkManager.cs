/*
 * Runs a two-player game over Unity's legacy UNET networking: one player hosts, the other joins by
 * IP, and the server relays each move to every client. When the second connection arrives, the
 * server sends one random integer to all clients, and each raises OnGameStarted with it. Moves
 * travel as JSON strings: TrySendMove sends to the server, the server rebroadcasts, and each
 * client parses a FullTurn and raises OnReceiveMove.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class CustomNetworkManager : UnityEngine.Networking.NetworkManager {

	public const short MSG_TRY_SEND_MOVE_ID = 888;
	public const short MSG_SEND_MOVE_ID = 889;
	public const short MSG_START_GAME_ID = 890;

	public event Action OnHostStarted;
	public event Action OnHostStopped;
	public event Action<int> OnGameStarted;
	public event Action<FullTurn> OnReceiveMove;

	public NetworkClient networkClient;
	private ConnectionConfig config;

	public static CustomNetworkManager instance{get; private set;}

	private void Awake(){
		instance = this;

		config = new ConnectionConfig();
		// One reliable fragmented channel, channel 0, so messages larger than one packet still
		// arrive.
		config.AddChannel(QosType.ReliableFragmented);

		// No player objects are spawned on connect; the game only exchanges messages.
		autoCreatePlayer = false;
		NetworkServer.RegisterHandler(MSG_TRY_SEND_MOVE_ID, OnServerReceiveTrySendMove);
	}

	private void InitClientHandlers(){
		networkClient.RegisterHandler(MSG_SEND_MOVE_ID, OnClientReceiveSendMove);
		networkClient.RegisterHandler(MSG_START_GAME_ID, OnClientStartGame);
	}

	public void SetupGame(){
		// At most 2 connections; the host also gets a local client, whose handlers are registered
		// next.
		networkClient = base.StartHost(config, 2);
		InitClientHandlers();

	}

	public void JoinGame(string ip){
		base.networkAddress = ip;
		networkClient = base.StartClient(null, config);
		InitClientHandlers();

	}

	public override void OnStartHost () {
		if(OnHostStarted != null){
			OnHostStarted();
		}
	}

	public override void OnStopHost () {
		Debug.Log("OnStopHost");
		if(OnHostStopped != null){
			OnHostStopped();
		}
	}

	public override void OnServerConnect(NetworkConnection conn){
		Debug.Log("----NetworkServer.connections.Count:" + NetworkServer.connections.Count);
		// Fires once the server holds two connections; every client gets the same number, from 0
		// up to int.MaxValue - 1.
		if(NetworkServer.connections.Count == 2){
			var numMsg = new UnityEngine.Networking.NetworkSystem.IntegerMessage(UnityEngine.Random.Range (0, int.MaxValue));
			NetworkServer.SendByChannelToAll(MSG_START_GAME_ID, numMsg, 0);
		}
	}

	public override void OnClientConnect (NetworkConnection conn){
		Debug.Log("OnClientConnect");
		base.OnClientConnect(conn);
		Debug.Log("OnClientConnect - conn.connectionId:"+conn.connectionId);
	}

	public override void OnClientError(NetworkConnection conn, int errorCode){
		Debug.Log("----errorCode:" + errorCode);	
	}


	public void TrySendMove(Turn move){
		var msg = new UnityEngine.Networking.NetworkSystem.StringMessage(move.ConvertToJSON());
		networkClient.Send(MSG_TRY_SEND_MOVE_ID, msg);
	}

	private void OnServerReceiveTrySendMove(NetworkMessage netMsg)
	{
		UnityEngine.Networking.NetworkSystem.StringMessage msg = netMsg.ReadMessage<UnityEngine.Networking.NetworkSystem.StringMessage> ();
		// Relayed unchanged to every client, sender included, so the sender hears its own move
		// back through OnReceiveMove like the other player.
		NetworkServer.SendToAll (MSG_SEND_MOVE_ID, msg);
	}

	private void OnClientReceiveSendMove(NetworkMessage netMsg)
	{
		UnityEngine.Networking.NetworkSystem.StringMessage msg = netMsg.ReadMessage<UnityEngine.Networking.NetworkSystem.StringMessage> ();
		var move = new FullTurn();
		move.PopulateFromJSON(msg.value);
		if(OnReceiveMove != null){
			OnReceiveMove(move);
		}
	}


	private void OnClientStartGame(NetworkMessage netMsg)
	{
		UnityEngine.Networking.NetworkSystem.IntegerMessage msg = netMsg.ReadMessage<UnityEngine.Networking.NetworkSystem.IntegerMessage>();
		if(OnGameStarted != null){
			OnGameStarted(msg.value);
		}
	}
}
