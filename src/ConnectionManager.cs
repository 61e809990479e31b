/*
 * Keeps one TCP connection to a stored host and port, and splits the frames it receives into two
 * queues. Connect and Reconnect start an asynchronous attempt. The attempt first uses the default
 * address family, then tries IPv6 once if it finishes without connecting. The read callback
 * appends incoming bytes to a fixed buffer and cuts out varint-length-prefixed frames, each made
 * of a tag byte and a payload. Decoded messages go to the system list or the general list, each
 * under its own lock. Callers poll state and netEvent and drain the lists with the get methods.
 * The send methods need the stream that only a successful connect sets.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using ProtoBuf;

public class ConnectionManager {

	
    TcpClient client;
    NetworkStream stream;

    NetworkStatus _state;
    /// <summary>
    /// Last transition for polling callers; the connect and read callbacks write it on thread-pool
    /// threads, not on the caller's thread.
    /// </summary>
    NetworkEvent _netEvent;
    public NetworkStatus state { get { return _state; } internal set { _state = value; } }
    public NetworkEvent netEvent { get { return _netEvent; } internal set { _netEvent = value; } }

    bool isIp6;
    string ip;
    int port;

    /// <summary>
    /// Unconsumed bytes carry over between reads, so one whole frame, with its prefix, must fit in
    /// this many bytes.
    /// </summary>
    const int BUFFER_SIZE = 1048576;
    /// <summary>
    /// Count of valid bytes at the front of buffer; each read appends at this offset.
    /// </summary>
    int receivedByte;
    object rcvMsgLocker = new object();
    List<SocketMessage> rcvmsgs = new List<SocketMessage>();

    object rcvPheonexMsgLocker = new object();
    List<SocketMessage> rcvPheonexMsgs = new List<SocketMessage>();

    byte[] buffer = new byte[BUFFER_SIZE];

    /// <summary>
    /// -1 means no prefix is parsed yet. Otherwise it is the body length of a frame whose prefix
    /// has already been cut from the buffer, so the next read starts at that body.
    /// </summary>
    int msgLen = -1;

    public void Connect(string ip, int port)
    {
        // Stored so that Reconnect can reuse them; Reconnect therefore needs an earlier Connect.
        this.ip = ip;
        this.port = port;

        // clear
        rcvmsgs.Clear();
        rcvPheonexMsgs.Clear();
        // Drops any half-read frame state left from a previous connection, because the new stream
        // starts at a frame boundary.
        msgLen = -1;
        receivedByte = 0;

        // Set before the attempt: its callback may end on another thread before doConnect returns.
        state = NetworkStatus.CONNECTING;
        _netEvent = NetworkEvent.CONNECTING;
        doConnect (false);
        PhoenixDebug.Log("Connect Multi server start...............");
    }

    public void Reconnect()
    {
        // clear msgs
        rcvmsgs.Clear();
        rcvPheonexMsgs.Clear();
        msgLen = -1;
        receivedByte = 0;

        // Set before the attempt, as in Connect.
        state = NetworkStatus.CONNECTING;
        _netEvent = NetworkEvent.CONNECTING;
        doConnect(false);
        PhoenixDebug.Log("Connect Multi server start...............");
    }

    /// <summary>
    /// Always sets state to NONE. The event is raised only when a client exists, so a second call
    /// does nothing more. Setting client to null makes pending read callbacks see a stale
    /// AsyncState and stop.
    /// </summary>
    public void Disconnect(bool fireEvent)
    {
        state = NetworkStatus.NONE;
        if (client != null)
        {
            if (fireEvent)
            {
                _netEvent = NetworkEvent.CONNECTION_LOST;
            }
            PhoenixDebug.Log("Connect Multi server LOST");
            if (client.Connected) client.Close();
            client = null;

            // clear
            rcvmsgs.Clear();
            rcvPheonexMsgs.Clear();
        }
    }

    /// <summary>
    /// Starts an asynchronous write and returns at once, with no completion callback; stream must
    /// come from a successful connect.
    /// </summary>
    public void sendMessage<T>(int group, int command, T msg)
    {
        byte[] buf = SocketMessage.ToArray(group, command, msg);
        stream.BeginWrite(buf, 0, buf.Length, null, null);
    }

    public void sendMessage(int group, int command)
    {
        byte[] buf = SocketMessage.ToArray(group, command);
        stream.BeginWrite(buf, 0, buf.Length, null, null);
    }

    public List<SocketMessage> getRcvMsgs()
    {
        // Swaps in a fresh list under the lock, so the caller owns the returned list and later
        // arrivals go to the new one. The result is empty, never null, when nothing arrived.
        lock (rcvMsgLocker)
        {
            List<SocketMessage> receivedMsgs = rcvmsgs;
            rcvmsgs = new List<SocketMessage>();
            return receivedMsgs;
        }
    }

    public List<SocketMessage> getRcvPheonixMsgs()
    {
        lock (rcvPheonexMsgLocker)
        {
            List<SocketMessage> receivedMsgs = rcvPheonexMsgs;
            rcvPheonexMsgs = new List<SocketMessage>();
            return receivedMsgs;
        }
    }

    void doConnect(bool isIp6)
    {
        this.isIp6 = isIp6;
        if (this.isIp6)
        {
            client = new TcpClient(AddressFamily.InterNetworkV6);
        }
        else
        {
            client = new TcpClient();
        }
        // The client object is passed as async state, so callbacks can tell which attempt they
        // belong to.
        client.BeginConnect(ip, port, ConnectCallback, client);
    }

    void ConnectCallback(IAsyncResult result)
    {
        try
        {
            TcpClient connectingClient = (TcpClient)result.AsyncState;
            connectingClient.EndConnect(result);
            if (connectingClient.Connected)
            {
                stream = connectingClient.GetStream();
                // Reads start at receivedByte, which Connect and Reconnect reset to zero.
                stream.BeginRead(buffer, receivedByte, buffer.Length - receivedByte, ReceiveReadCallback, connectingClient);
                state = NetworkStatus.CONNECTED;
                _netEvent = NetworkEvent.CONNECTED;
                PhoenixDebug.Log("Connect Multi server SUCCESS");
            }
            else
            {
                // The first attempt has isIp6 false, so a second attempt that also ends
                // unconnected is reported as a failure.
                if (!isIp6)
                {
                    // try again
                    doConnect(true);
                }
                else
                {
                    state = NetworkStatus.NONE;
                    _netEvent = NetworkEvent.CONNECTION_FAILED;
                    PhoenixDebug.Log("Connect Multi server FAILED");
                }
            }
        }
        catch (Exception e)
        {
            state = NetworkStatus.NONE;
            _netEvent = NetworkEvent.CONNECTION_FAILED;
            PhoenixDebug.Log("Connect Multi server FAILED with error " + e.ToString());
        }
    }

    void ReceiveReadCallback(IAsyncResult AR)
    {
        // A read of a client that was disconnected since leaves the current connection alone.
        if (AR.AsyncState != client)
            return;
        try
        {
            int bytesRead = stream.EndRead(AR);
            // Zero bytes means the peer closed the stream; the throw sends it down the same
            // Disconnect path as socket errors.
            if (bytesRead <= 0)
            {
                // stream closed
                throw new Exception("Stream ended!");
            }
            receivedByte += bytesRead;
            // Offset just past the last bytes consumed, whether a lone prefix or a whole frame;
            // everything before it is discarded after the loop.
            long lastPos = 0;

            System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer, 0, receivedByte);

            //decode msg until not enough data
            do
            {

                if (msgLen < 0)
                {
                    // Protobuf: may be message is fragmented. Figure out the length first
                    try
                    {
                        // Reads a base-128 varint; a negative msgLen leaves the prefix bytes
                        // unconsumed for the next read.
                        Serializer.TryReadLengthPrefix (ms, PrefixStyle.Base128, out msgLen);
                    }
                    catch (System.IO.EndOfStreamException)
                    {
                        // The length prefix itself is split: its bytes stay for the next read.
                        msgLen = -1;
                    }
                    if (msgLen < 0)
                        break;

                    // The prefix is consumed here even if the body is incomplete; msgLen keeps its
                    // value across reads.
                    lastPos = ms.Position;
                }

                if (msgLen == 0)
                {
                    //use empty msg
                    addReeceiveMessage(new SocketMessage());
                    msgLen = -1;
                }
                else if (ms.Length - ms.Position >= msgLen)
                {
                    // The first body byte is the tag and the rest is payload. For example, a
                    // prefix of 5 gives a tag and 4 payload bytes, and a prefix of 1 gives a tag
                    // with no payload.
                    int msgTag = ms.ReadByte();
                    msgLen--;
                    if (msgLen > 0)
                    {
                        byte[] srcBuffer = new byte[msgLen];
                        ms.Read(srcBuffer, 0, msgLen);
                        addReeceiveMessage(SocketMessage.decode(msgTag, srcBuffer));
                    }
                    else
                    {
                        addReeceiveMessage(SocketMessage.decode(msgTag));
                    }

                    lastPos = ms.Position;
                    msgLen = -1;
                }
                else
                {
                    break;
                }
            } while (ms.Length - ms.Position > 0);

            ms.Close();

            // remove old data in buffer
            if (lastPos > 0)
            {
                // Moves the leftover bytes to the front. For example, with receivedByte 10 and
                // lastPos 7, 3 bytes move down and receivedByte becomes 3.
                receivedByte -= (int)(lastPos);
                Buffer.BlockCopy(buffer, (int)lastPos, buffer, 0, receivedByte);
            }

            // start reading again
            stream.BeginRead(buffer, receivedByte, buffer.Length - receivedByte, ReceiveReadCallback, AR.AsyncState);
        }
        catch (Exception ex)
        {
            if (ex.InnerException != null)
            {
                PhoenixDebug.Log("Socket Exception: " + ex.InnerException);
            }
            else
            {
                PhoenixDebug.Log("Socket Exception: " + ex.Message);
            }
            
            // Sets CONNECTION_LOST and clears both queues.
            Disconnect(true);
        }
    }

    void addReeceiveMessage(SocketMessage msg)
    {
        // Frames of the system group go to their own queue, read through getRcvPheonixMsgs.
        if (msg.groupId == SocketMessage.GROUP_SYSTEM)
        {
            // pheonix message
            lock (rcvPheonexMsgLocker)
            {
                rcvPheonexMsgs.Add(msg);
            }
        }
        else
        {
            lock (rcvMsgLocker)
            {
                rcvmsgs.Add(msg);
            }
        }
    }
}
