using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace UIUtils
{
    public class AlririoLightEffectWebsocket : IAlririoLightEffectWebsocket
    {
        /// <summary>
        /// True between a successful connect and the following Disconnect; it gates the send and
        /// stops new connection attempts.
        /// </summary>
        private static volatile bool _bConnected = false;
        private static Uri _uriConnected = null;
        private static MessageWebSocket _messageWebSocket = null;
        private static DataWriter _dataWriter = null;

        private static object _lockIsBusy = new();
        private static volatile bool _bWaitingToClose = false;

        public enum SEND_REQUEST_TYPE
        {
            LIGHT_EFFECT_ON = 1,
            LIGHT_EFFECT_OFF,
        }

        private const string STR_SERVER_ADDRESS = "127.0.0.1";   // Since we run on the same PC, we use localhost
        private const ushort SERVER_PORT_MIN = 55995;
        private const ushort SERVER_PORT_MAX = 55999;

        /// <summary>
        /// Raising the flag before taking the lock makes a send that holds the lock skip its
        /// remaining connect and write steps, so Close gets the lock sooner. Clearing it inside the
        /// lock lets the final OFF itself go through.
        /// </summary>
        public void Close()
        {
            _bWaitingToClose = true;

            try
            {
                lock (_lockIsBusy)
                {
                    _bWaitingToClose = false;
                    SendLightEffectNotification(SEND_REQUEST_TYPE.LIGHT_EFFECT_OFF);
                }
            }
            catch
            {
                StaticLogger.logger.SendError("AlririoLigtEffect SendLightOFF FAILED");
            }
        }

        public void SendLightON()
        {
            try
            {
                lock (_lockIsBusy)
                {
                    SendLightEffectNotification(SEND_REQUEST_TYPE.LIGHT_EFFECT_ON);
                }
            }
            catch
            {
                StaticLogger.logger.SendError("AlririoLigtEffect SendLightON FAILED");
            }
        }

        public void SendLightOFF()
        {
            try
            {
                lock (_lockIsBusy)
                {
                    SendLightEffectNotification(SEND_REQUEST_TYPE.LIGHT_EFFECT_OFF);
                }
            }
            catch
            {
                StaticLogger.logger.SendError("AlririoLigtEffect SendLightOFF FAILED");
            }
        }

        /// <summary>
        /// Connects, sends and disconnects, all inside the caller's lock. If no port accepts,
        /// nothing is sent and only the log lines appear.
        /// </summary>
        private void SendLightEffectNotification(SEND_REQUEST_TYPE ResponseType)
        {
            if (_bWaitingToClose == false)
            {
                string strON = (ResponseType == SEND_REQUEST_TYPE.LIGHT_EFFECT_ON) ? "ON" : "OFF";

                StaticLogger.logger.SendVerbose("AlririoLightEffect - SendLight" + strON + " START");

                Connect();

                if (_bConnected)
                {
                    SendRequest(ResponseType);

                    Disconnect();
                }

                StaticLogger.logger.SendVerbose("AlririoLightEffect - SendLight" + strON + " FINISHED");
            }
        }

        private void Connect()
        {
            List<Task> tasks = new List<Task>();

            // Connect to 55995 ~ 55999 until connect success
            for (ushort usPortNum = SERVER_PORT_MIN; usPortNum <= SERVER_PORT_MAX; ++usPortNum)
            {
                string strUriCombine = string.Format(STR_SERVER_ADDRESS + ":" + usPortNum.ToString());
                Uri uri = new Uri("ws://" + strUriCombine);

                if (_bConnected == false && _bWaitingToClose == false)
                {
                    var connect = ConnectAsync(uri);
                    tasks.Add(connect);
                }
            }

            Task.WaitAll(tasks.ToArray());
        }

        private async Task ConnectAsync(Uri uri)
        {
            StaticLogger.logger.SendVerbose(string.Format("AlririoLightEffect - Connecting to uri <{0}>", uri));

            // The handlers are attached before connecting so a server-side close reaches
            // MessageWebSocket_OnClosed. Utf8 makes each stored string go out as one text message.
            MessageWebSocket _messageWebSocket = new MessageWebSocket();
            _messageWebSocket.Control.MessageType = SocketMessageType.Utf8;
            _messageWebSocket.MessageReceived += MessageWebSocket_MessageReceived;
            _messageWebSocket.Closed += MessageWebSocket_OnClosed;

            try
            {
                // The writer is created before connecting, and only the successful path hands it
                // to the static field.
                DataWriter dataWriter = new DataWriter(_messageWebSocket.OutputStream);

                await _messageWebSocket.ConnectAsync(uri);

                _bConnected = true;

                StaticLogger.logger.SendVerbose(string.Format("AlririoLightEffect ConnectAsync SUCCESS ; uri == {0}", uri));

                // The connected socket, its address and its writer are published to the static
                // fields that SendAsync and CloseSocket use.
                AlririoLightEffectWebsocket._messageWebSocket = _messageWebSocket;
                AlririoLightEffectWebsocket._uriConnected = uri;
                AlririoLightEffectWebsocket._dataWriter = dataWriter;
                dataWriter = null;
            }catch
            {
                // A failed port disposes its own socket; the other attempts are unaffected.
                _messageWebSocket.Dispose();
                _messageWebSocket = null;
            }
        }

        private void Disconnect()
        {
            // Cleared first so that a later Connect starts fresh attempts.
            _bConnected = false;

            CloseSocket();
        }

        private void CloseSocket()
        {
            if (_dataWriter != null)
            {
                try
                {
                    // Detaching before Dispose keeps the writer's disposal from closing the
                    // socket's output stream, leaving the close to the socket itself.
                    _dataWriter.DetachStream();
                    _dataWriter.Dispose();
                    _dataWriter = null;
                }catch
                {

                }
            }

            if (_messageWebSocket != null)
            {
                try
                {
                    // 1000 is the WebSocket normal-closure status code.
                    _messageWebSocket.Close(1000, "Closed due to user request");
                    _messageWebSocket.Dispose();
                    _messageWebSocket = null;
                }catch
                {

                }
            }

            if (_uriConnected != null)
            {
                _uriConnected = null;
            }
        }

        /// <summary>
        /// The message is the prefix "ALRIRIO" followed directly by a JSON-like object holding a
        /// single Function field.
        /// </summary>
        private void SendRequest(SEND_REQUEST_TYPE ResponseType)
        {
            if (_bWaitingToClose == false)
            {
                StringBuilder source = new StringBuilder();
                source.Append("ALRIRIO{");

                if (ResponseType == SEND_REQUEST_TYPE.LIGHT_EFFECT_ON)
                {
                    source.Append("\"Function\": \"SET_ULTRON_LIGHTING_EFFECT\"");
                }
                else if (ResponseType == SEND_REQUEST_TYPE.LIGHT_EFFECT_OFF)
                {
                    source.Append("\"Function\": \"TERMINATE_ULTRON_LIGHTING_EFFECT\"");
                }

                source.Append("}");

                // Wait() blocks the caller, which holds _lockIsBusy, until the message is stored,
                // so Disconnect runs only after the write.
                SendAsync(source.ToString()).Wait();
            }
        }

        /// <summary>
        /// WriteString only buffers, and StoreAsync pushes the buffer out. With no writer or a null
        /// message nothing is sent, and a write failure is logged rather than thrown.
        /// </summary>
        private async Task SendAsync(string Msg)
        {
            if (_dataWriter != null && Msg != null)
            {
                try
                {
                    _dataWriter.WriteString(Msg);
                    await _dataWriter.StoreAsync();
                }catch
                {
                    StaticLogger.logger.SendError("ERROR: AlririoLightEffect SendAsync FAILED");
                }
            }
        }

        private void MessageWebSocket_MessageReceived(MessageWebSocket sender, MessageWebSocketMessageReceivedEventArgs args)
        {

        }

        /// <summary>
        /// Runs when the server closes a connection. Only a close of the socket held in the static
        /// field triggers Disconnect, and taking the lock keeps that from tearing the socket down
        /// in the middle of a send.
        /// </summary>
        private void MessageWebSocket_OnClosed(Windows.Networking.Sockets.IWebSocket sender, Windows.Networking.Sockets.WebSocketClosedEventArgs args)
        {
            if (_messageWebSocket == sender)
            {
                // BWC disabled by user
                lock (_lockIsBusy)
                {
                    Disconnect();
                }
            }
        }
    }
}
