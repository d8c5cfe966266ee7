/*
 * Receives data over TCP or UDP on one local port and passes each read to OnRawDataReceived. For
 * TCP, OnClientConnect accepts clients in a loop, records each accepted socket in
 * m_workerSocketMap, and starts reading it through WaitForData. For UDP, the bound socket itself
 * is read. Each read posts a fresh SocketPacket, and OnDataReceived hands the bytes on and posts
 * the next read. A zero-byte read follows the connection-reset path, which for TCP raises
 * OnClientDisconnected and closes the socket. Stop closes the listener and every tracked worker.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace PosNetTransport
{
public class NetTransportServer
{
	private AsyncCallback pfnWorkerCallBack;
	private Socket m_mainSocket;
	/// <summary>
	/// Used as a set of accepted sockets; the values are always 0. It is touched only under
	/// lock(this), because the accept and receive callbacks run on pool threads.
	/// </summary>
	private Dictionary<Socket,Int32> m_workerSocketMap=new Dictionary<Socket,Int32>();
	private class SocketPacket
	{
		public System.Net.Sockets.Socket m_currentSocket;
		public System.Net.EndPoint udp_endpoint;
		/// <summary>
		/// WaitForData builds a new packet for every read, so the buffer handed to
		/// OnRawDataReceived is not reused by the next receive. Each read returns at most 8192
		/// bytes.
		/// </summary>
		public byte[] dataBuffer = new byte[8192];
		public SocketPacket(System.Net.Sockets.Socket socket)
		{
			m_currentSocket =socket;
		}
	}
//=====================================================================
	public delegate void OnClientConnectedHandler     (Socket soc,IPEndPoint pt);
	/// <summary>
	/// Backing field for the OnClientConnected event, which is updated with compare-and-swap.
	/// </summary>
	private OnClientConnectedHandler m_clientConnected   ;
	public int ClientCount
	{
		get
		{
			lock(this){
				return m_workerSocketMap.Count;
			}
		}
	}
	public void Stop()
	{
		// Closing the listener completes the pending BeginAccept, and OnClientConnect then sees
		// null and stops.
		if(m_mainSocket != null){
			m_mainSocket.Close();
			m_mainSocket = null;
		}
		lock(this){
			foreach(KeyValuePair<Socket, Int32> de in m_workerSocketMap)
			{
				// Any receive still pending on these sockets completes through OnDataReceived's
				// exception handlers.
				de.Key.Close();
			}
			m_workerSocketMap.Clear();
		}
	}
	/// <summary>
	/// After Stop nulls m_mainSocket, the NullReferenceException is caught and Unknown is returned,
	/// so OnDataReceived then matches neither the TCP branch nor the UDP branch.
	/// </summary>
	private ProtocolType ProtocolType
	{
		get{
			try{
				return m_mainSocket.ProtocolType;
			}catch{
				 return ProtocolType.Unknown;
			}		
		}
	}
	public bool Listen(int port, ProtocolType value, IPAddress multicastIp)
	{
		try {
			switch(value)
			{
			// Only Tcp and Udp create a socket here.
			case ProtocolType.Tcp:
				m_mainSocket= new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.Tcp);
				break;
			case ProtocolType.Udp:
				m_mainSocket= new Socket(AddressFamily.InterNetwork,SocketType.Dgram, ProtocolType.Udp);
				break;
			}
			// IPAddress.Any binds the port on every local IPv4 interface.
			IPEndPoint AddressServer	= new IPEndPoint(IPAddress.Any, port);
			m_mainSocket.Bind(AddressServer);
			//option:multicast
			if(multicastIp != null)
			{
				// Joins the group with IPAddress.Any as the local interface, so the system picks
				// which interface receives the group's traffic.
				m_mainSocket.SetSocketOption(SocketOptionLevel.IP,SocketOptionName.AddMembership,new MulticastOption(multicastIp, IPAddress.Any));
			}
			if(ProtocolType == ProtocolType.Tcp)
			{
				// At most 4 connections may wait for accept at once.
				m_mainSocket.Listen(4);
				m_mainSocket.BeginAccept(new AsyncCallback(OnClientConnect),null);
			}
			else
			{
				// UDP has no accept step, so reading starts directly on the bound socket.
				WaitForData(m_mainSocket); 
			}
			return true;
		}catch(SocketException se) {
			if(m_mainSocket != null) m_mainSocket.Close();
			if(OnTransportError != null){
				OnTransportError(se);
			}
		}
		return false;
	}
	public event OnClientConnectedHandler OnClientConnected
	{
		add
		{
			// Builds the combined delegate from a snapshot and installs it only if the field still
			// holds that snapshot. If another thread changed the field meanwhile, CompareExchange
			// returns the newer value and the loop retries from there, so no concurrent add is
			// lost.
			OnClientConnectedHandler pre;
			OnClientConnectedHandler cur = m_clientConnected;
			do{
				pre = cur;
				OnClientConnectedHandler aft = (OnClientConnectedHandler)System.Delegate.Combine(pre,value);
				cur = System.Threading.Interlocked.CompareExchange(ref m_clientConnected, aft, pre);
			}while(cur != pre);			
		}
		remove
		{
			OnClientConnectedHandler pre;
			OnClientConnectedHandler cur = m_clientConnected;
			do{
				pre = cur;
				OnClientConnectedHandler aft = (OnClientConnectedHandler)System.Delegate.Remove(pre, value);
				cur = System.Threading.Interlocked.CompareExchange(ref m_clientConnected, aft, pre);
			}while(cur != pre);
		}
	} 
	private void OnClientConnect(IAsyncResult asyn)
	{ 
		// Stop closes the socket and nulls it, which still fires this callback. Returning here
		// ends the accept loop. The socket is read once, as Stop may null it meanwhile.
		System.Net.Sockets.Socket listener = m_mainSocket;
		if(listener == null) return;
		System.Net.Sockets.Socket soc = null;
		try 
		{ 
			soc = listener.EndAccept (asyn);
			IPEndPoint pt = (IPEndPoint)soc.RemoteEndPoint;		
			// Subscribers run before the socket enters the map and before its first read is
			// posted.
			if(m_clientConnected != null){
				m_clientConnected(soc,pt);	
			}
			lock(this){
				m_workerSocketMap.Add(soc,0);   
			}
			WaitForData(soc);     	
			// The next accept is posted after the accepted socket is set up; a socket error above
			// posts it too, a closed listener ends accepting.
			listener.BeginAccept(new AsyncCallback (OnClientConnect), null);
		} 
		catch(ObjectDisposedException )
		{ 
			// This path posts no further accept, so accepting ends here.
			System.Diagnostics.Debugger.Log(0,"1","\n OnClientConnection: Socket has been closed\n"); 
		} 
		catch(SocketException se)
		{
			if(OnTransportError != null){
				OnTransportError(se);
			}
			// A client that failed while it was accepted is closed and ends no accepting for the others.
			if(soc != null) soc.Close();
			try{
				listener.BeginAccept(new AsyncCallback (OnClientConnect), null);
			}catch(ObjectDisposedException){
			}
		} 
    } 
	private void WaitForData(System.Net.Sockets.Socket soc)
	{
		try 
		{
			if  (pfnWorkerCallBack == null) 
			{ 
				// A single callback delegate is created once and shared by every read.
				pfnWorkerCallBack = new AsyncCallback (OnDataReceived); 
			} 
			SocketPacket theSocPkt = new SocketPacket(soc);
			if(ProtocolType == ProtocolType.Udp){
				// A placeholder that EndReceiveFrom replaces with the sender's address.
				EndPoint Remote	= new IPEndPoint(IPAddress.Any, 0);
				theSocPkt.udp_endpoint = Remote;
				soc.BeginReceiveFrom(theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length, SocketFlags.None, ref theSocPkt.udp_endpoint, pfnWorkerCallBack, theSocPkt);
			}else {
				soc.BeginReceive (theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length, SocketFlags.None, pfnWorkerCallBack, theSocPkt);
			}
		} 
		catch(SocketException se) {
		  if(OnTransportError != null){
				OnTransportError(se);
		  }
		} 
	} 
	public delegate void OnClientDisconnectedHandler     (Socket soc,IPEndPoint pt);
	public  event OnClientDisconnectedHandler   OnClientDisconnected;
	public delegate void OnRawDataReceivedHandler(Socket soc,byte[] values,int iRx,IPEndPoint pt);//接收数据委托
	public  event OnRawDataReceivedHandler   OnRawDataReceived;//接收数据事件
	public delegate void OnTransportErrorHandler (SocketException se);
	public  event OnTransportErrorHandler   OnTransportError;
	
	private void OnDataReceived(IAsyncResult asyn)
	{ 
		SocketPacket theSockId = (SocketPacket)asyn.AsyncState ;	
		int iRx  ; 
		IPEndPoint ipEndPoint;
		try
		{
			iRx=-1;
			if (ProtocolType == ProtocolType.Udp){
				iRx = theSockId.m_currentSocket.EndReceiveFrom(asyn,ref theSockId.udp_endpoint);
				ipEndPoint = (IPEndPoint)theSockId.udp_endpoint;
			}else{
				iRx = theSockId.m_currentSocket.EndReceive (asyn);
				ipEndPoint = (IPEndPoint)theSockId.m_currentSocket.RemoteEndPoint;
			}
			// Zero bytes means the TCP peer closed or the UDP datagram was empty. Throwing
			// ConnectionReset sends both cases into the disconnect handling below.
			if(iRx>0)
			{
				if(OnRawDataReceived!=null){
					OnRawDataReceived(theSockId.m_currentSocket,theSockId.dataBuffer,iRx,ipEndPoint);
				}
				// The next read is posted only after the handler returns, so callbacks for one
				// socket never overlap.
				WaitForData(theSockId.m_currentSocket);
			}
			else{
				throw new SocketException((int)SocketError.ConnectionReset);
			}
		}
		catch (System.ObjectDisposedException) 
		{ 
			System.Diagnostics.Debugger.Log(0,"1","\nOnDataReceived: Socket has been closed\n");
		}
		catch(SocketException se)
		{	
			// 10054 (connection reset) counts as a disconnect. For TCP the socket is reported,
			// dropped from the map and closed. UDP has no connection to lose (a reset or an empty
			// datagram), so the next datagram is awaited. Other errors go to OnTransportError.
			if(se.ErrorCode==(int)SocketError.ConnectionReset)
			{
				if(ProtocolType == ProtocolType.Tcp){
					// The remote endpoint is taken before the socket is closed.
					IPEndPoint remoteIp = (IPEndPoint)theSockId.m_currentSocket.RemoteEndPoint;
					if(OnClientDisconnected != null){
						OnClientDisconnected(theSockId.m_currentSocket,remoteIp);	
					}
					lock(this){
						if(m_workerSocketMap.ContainsKey(theSockId.m_currentSocket)){
							m_workerSocketMap.Remove(theSockId.m_currentSocket);   
						}
					}
					theSockId.m_currentSocket.Close();
				}else if(ProtocolType == ProtocolType.Udp){
					WaitForData(theSockId.m_currentSocket);
				}
			}else{
				// No new receive is posted here, so this socket is not read again.
				if(OnTransportError != null){
					OnTransportError(se);
				}
			}
		}
    } 
}
}
