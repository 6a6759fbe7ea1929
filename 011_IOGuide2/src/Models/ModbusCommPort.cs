/*
 * Performs Modbus reads and writes through one client for one slave address, with the protocol
 * framing chosen by the subclass. Each public call holds the client's semaphore for its whole run
 * and splits the request into chunks of at most 246 bytes. Each chunk is sent through
 * TaskUtility.RetryAsync with a count of 3, and retrying stops once a ModbusException is found.
 * Chunk results are gathered in a shared buffer and copied out at the end. SendAndReceiveAsync
 * sends one packet and keeps receiving until the protocol recognizes a complete response.
 */
using Common.SolmetorParam.Clients;
using Common.SolmetorParam.CommInfos;
using Common.SolmetorParam.Ports;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Configs;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Models
{
    public abstract class ModbusCommPort<TProtocol, TClient> : IModbusCommPort where TProtocol : class, IModbusProtocol where TClient : Client
    {
        private const int BytesPerWord = 2;
        /// <summary>
        /// The chunk size in bytes is even, so every chunk covers whole registers. The next chunk's
        /// register address is the byte offset divided by BytesPerWord.
        /// </summary>
        private const int MaxDataLength = 246;

        IClient ICommPort.Client => Client;

        async Task<byte[]> ICommPort.ReadAsync(ICommInfo commInfo, CancellationToken cancellationToken)
        {
            return await ReadAsync((IModbusCommInfo)commInfo, cancellationToken);
        }

        async Task<byte[]> ICommPort.WriteAsync(ICommInfo commInfo, object value, CancellationToken cancellationToken)
        {
            return await WriteAsync((IModbusCommInfo)commInfo, value, cancellationToken);
        }

        public TClient Client { get; }

        public byte SlaveAddress { get; internal set; }

        public TProtocol Protocol { get; }

        /// <summary>
        /// _commBuff gathers the raw response bytes of one exchange. _recvBuff gathers the chunk
        /// payloads of one whole read or write. Both are 4096 bytes and are reused by every call on
        /// this port.
        /// </summary>
        private readonly byte[] _commBuff = new byte[4096];

        private readonly byte[] _recvBuff = new byte[4096];

        public ModbusCommPort(TProtocol protocol, TClient client, byte slaveAddress)
        {
            Protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
            Client = client ?? throw new ArgumentNullException(nameof(client));
            SlaveAddress = slaveAddress;
        }

        public async Task<byte[]> ReadAsync(IModbusCommInfo commInfo, CancellationToken cancellationToken)
        {
            try
            {
                // The semaphore is released only in the finally block. Other calls on the same
                // client therefore wait until every chunk of this request has finished.
                await Client.Semaphore.WaitAsync();

                var offset = 0;
                // For example, 300 words gives 600 bytes and chunks of 246, 246 and 108 bytes.
                // They start at Address, Address + 123 and Address + 246.
                var remainLen = commInfo.WordLength * BytesPerWord;
                while (remainLen > 0)
                {
                    var address = (ushort)(commInfo.Address + offset / BytesPerWord);
                    var length = (ushort)Math.Min(MaxDataLength, remainLen);
                    // Clone(address, length) describes just this chunk. It is what the retried
                    // read sends.
                    var separatedCommInfo = commInfo.Clone(address, length);
                    var readData = await TaskUtility.RetryAsync(
                        () => InternalReadAsync(separatedCommInfo, cancellationToken),
                        ShouldNotRetryOnModbusException,
                        cancellationToken,
                        NetworkConfig.COMM_RETRY);
                    // The chunk's reply is copied to its own offset in the result. This expects
                    // the reply to hold at least length bytes.
                    Buffer.BlockCopy(readData, 0, _recvBuff, offset, length);
                    offset += length;
                    remainLen -= length;
                }

                // offset now equals WordLength * 2. A WordLength of zero skips the loop and
                // returns an empty array.
                var resultData = new byte[offset];
                Buffer.BlockCopy(_recvBuff, 0, resultData, 0, offset);
                return resultData;
            }
            finally
            {
                Client.Semaphore.Release();
            }
        }

        public async Task<byte[]> WriteAsync(IModbusCommInfo commInfo, object value, CancellationToken cancellationToken)
        {
            try
            {
                await Client.Semaphore.WaitAsync();

                var offset = 0;
                var resultOffset = 0;
                var remainLen = commInfo.WordLength * BytesPerWord;
                // The value is converted to bytes and resized when its length differs from the
                // requested byte count. This lets each chunk slice exactly length bytes.
                var data = value.ValueToByteArray();
                if (remainLen != data.Length)
                {
                    data = data.Resize(remainLen);
                }
                while (remainLen > 0)
                {
                    var address = (ushort)(commInfo.Address + offset / BytesPerWord);
                    var length = (ushort)Math.Min(MaxDataLength, remainLen);
                    var separatedCommInfo = commInfo.Clone(address, length);
                    var buff = new byte[length];
                    Buffer.BlockCopy(data, offset, buff, 0, length);
                    var resultData = await TaskUtility.RetryAsync(
                        () => InternalWriteAsync(separatedCommInfo, buff, cancellationToken),
                        ShouldNotRetryOnModbusException,
                        cancellationToken,
                        NetworkConfig.COMM_RETRY);
                    // A chunk whose response carries no data adds nothing. If no chunk returned
                    // data, the whole call returns null rather than an empty array.
                    if (resultData is not null)
                    {
                        Buffer.BlockCopy(resultData, 0, _recvBuff, resultOffset, resultData.Length);
                        resultOffset += resultData.Length;
                    }
                    offset += length;
                    remainLen -= length;
                }
                if (resultOffset == 0)
                {
                    return null;
                }
                var result = new byte[resultOffset];
                Buffer.BlockCopy(_recvBuff, 0, result, 0, resultOffset);
                return result;
            }
            finally
            {
                Client.Semaphore.Release();
            }
        }

        private async Task<byte[]> InternalReadAsync(IModbusCommInfo commInfo, CancellationToken cancelToken)
        {
            // The request carries the slave address and the read function code, with no payload.
            var request = Protocol.GetRequestPacket(SlaveAddress, commInfo.ReadFunctionCode, commInfo, null);
            return await SendAndReceiveAsync(request, commInfo, CommManagerCode.ReadFailed, cancelToken);
        }

        private async Task<byte[]> InternalWriteAsync(IModbusCommInfo commInfo, byte[] value, CancellationToken cancelToken)
        {
            // Writes send the chunk's slice of the value as the payload, using the write function
            // code.
            var request = Protocol.GetRequestPacket(SlaveAddress, commInfo.WriteFunctionCode, commInfo, value);
            return await SendAndReceiveAsync(request, commInfo, CommManagerCode.WriteFailed, cancelToken);
        }

        private async Task<byte[]> SendAndReceiveAsync(IModbusPacket request, IModbusCommInfo commInfo, CommManagerCode failCode, CancellationToken cancelToken)
        {
            try
            {
                var sendLen = await Client.SendAsync(request.ToArray(), cancelToken);
                // A send length of -1 is treated as a lost connection.
                if (sendLen == -1)
                {
                    throw new SolmetorException(CommManagerCode.Disconnected, new object[] { Client.ToString(), commInfo.ToString() });
                }

                var totalLen = 0;
                while (!cancelToken.IsCancellationRequested)
                {
                    // Each receive appends after the bytes already collected, because a response
                    // can arrive in several pieces.
                    var recvLen = await Client.RecvAsync(_commBuff, totalLen, _commBuff.Length - totalLen, cancelToken);
                    // Zero or a negative count ends receiving. Unless cancellation was requested,
                    // the Unknown error below is then thrown.
                    if (recvLen <= 0)
                    {
                        break;
                    }

                    totalLen += recvLen;
                    var dataPacket = new byte[totalLen];
                    Buffer.BlockCopy(_commBuff, 0, dataPacket, 0, totalLen);
                    // The protocol is given everything received so far each time. A null result
                    // means the response is still incomplete, so receiving continues.
                    var response = Protocol.GetResponseMessage(request, dataPacket);
                    if (response is not null)
                    {
                        if (response is IModbusMessageWithData responseWithData)
                        {
                            return responseWithData.Data.Bytes;
                        }
                        // A recognized response without a data part returns null.
                        return null;
                    }
                }

                cancelToken.ThrowIfCancellationRequested();
            }
            catch (Exception ex)
            {
                // Every exception from the block is wrapped with the read or write fail code and
                // the client and request text. This includes the Disconnection error and
                // cancellation. ShouldNotRetryOnModbusException searches inner exceptions, so it
                // still finds a ModbusException inside this wrapper.
                throw new SolmetorException(ex, failCode, new object[] { Client.ToString(), commInfo.ToString() });
            }

            // This line is reached only when receiving ends without a complete response and no
            // cancellation was requested.
            throw new SolmetorException(CommManagerCode.CommunicationAborted, new object[] { Client.ToString(), commInfo.ToString() });
        }

        /// <summary>
        /// This is passed to RetryAsync as the condition that stops further attempts. It is true
        /// when a ModbusException appears anywhere in the exception chain.
        /// </summary>
        private static bool ShouldNotRetryOnModbusException(Exception ex)
        {
            return ExceptionUtility.FindInnerException<ModbusException>(ex) is not null;
        }
    }
}
