/*
 * Drives one module through numbered request services carried in CAN frames. Each request is
 * written with a BinaryWriter, cut into frames by ToFrames and raised through NewProtocolMessage.
 * The caller feeds the bus's frames back through AcceptProtocolMessage, which rebuilds the reply
 * with Collect and queues it for the waiting Request. Connect must come first: it reads the
 * module's identity and, in application mode, its signal descriptions into a name-keyed table that
 * the signal getters and setters look up, with ValueConverter turning raw bytes into comma-joined
 * text and back. Reflash sends an image from a zip package in blocks and reports progress through
 * ReflashMessage. Once it starts sending, it ends disconnected, so signals need a fresh Connect
 * afterwards. The failures this class raises itself go through Fail, so UserMessage carries their
 * text before they are thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using SelviTia.Interfaces;

namespace RaptorInterfaceLibrary
{
    /// <summary>
    /// The library's <see cref="ISelviTia"/>: it talks to one module over CAN frames that its caller
    /// carries, raising <see cref="NewProtocolMessage"/> for each frame it sends and taking the bus's
    /// frames through <see cref="AcceptProtocolMessage"/>.
    /// </summary>
    public class RIL : ISelviTia
    {
        /// <summary>
        /// Requests go out as BaseId | ecu &lt;&lt; 8 | tool and replies are taken only as BaseId |
        /// tool &lt;&lt; 8 | ecu; with tool 0xF5 and module 0x10 that is 0x18DA10F5 out and
        /// 0x18DAF510 in.
        /// </summary>
        private const UInt32 BaseId = 0x18DA0000;
        /// <summary>
        /// Image bytes sent per 0x12 request; the last block carries whatever remains.
        /// </summary>
        private const int BlockSize = 256;

        /// <summary>
        /// Whole reply messages rebuilt by AcceptProtocolMessage; Request empties it before sending
        /// and then waits for the next one.
        /// </summary>
        private readonly BlockingCollection<byte[]> replies_ = new BlockingCollection<byte[]>();
        /// <summary>
        /// Pieces of the reply still being received; Collect appends to it and empties it when the
        /// last piece arrives.
        /// </summary>
        private readonly MemoryStream pending_ = new MemoryStream();
        /// <summary>
        /// Signal descriptions by name, filled by Connect only in application mode and cleared on
        /// each Connect.
        /// </summary>
        private readonly Dictionary<String, ISignalInfo> signals_ = new Dictionary<String, ISignalInfo>();
        /// <summary>
        /// The addresses used to build both identifiers; set by Connect and again by Reflash.
        /// </summary>
        private int toolAddress_;
        private int ecuAddress_;
        /// <summary>
        /// The level given to Connect, compared with each signal's read and write level.
        /// </summary>
        private int accessLevel_;
        /// <summary>
        /// Set for the whole of a reflash; Connect, CheckConnected and a second Reflash refuse to
        /// run while it is set.
        /// </summary>
        private volatile bool reflashing_;
        /// <summary>
        /// Set by CancelReflash and checked before each block; volatile, like reflashing_, so a set
        /// made on another thread is seen by the running loop.
        /// </summary>
        private volatile bool cancel_;

        /// <inheritdoc/>
        public event EventHandler<MessageEventArgs> UserMessage;

        /// <inheritdoc/>
        public event EventHandler<ReflashEventArgs> ReflashMessage;

        /// <inheritdoc/>
        public event EventHandler<ProtocolMessageEventArgs> NewProtocolMessage;

        /// <inheritdoc/>
        public ConnectionState ConnectionState { get; private set; }

        /// <inheritdoc/>
        public ModuleOperatingMode ModuleOperatingMode { get; private set; }

        /// <inheritdoc/>
        public String SwIdTxt { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public String CalIdTxt { get; private set; } = String.Empty;

        /// <inheritdoc/>
        public UInt32 HwMajRev { get; private set; }

        /// <inheritdoc/>
        public Int32 HwMinRev { get; private set; }

        /// <inheritdoc/>
        public String PackageFileName { get; private set; }

        /// <inheritdoc/>
        public void Connect(Int32 toolAddress, Int32 ecuAddress, Int32 accessLevel)
        {
            if (reflashing_)
                throw Fail(new ReflashInProgressException());
            toolAddress_ = toolAddress;
            ecuAddress_ = ecuAddress;
            accessLevel_ = accessLevel;
            // Old signals are dropped first, so a module found in another mode does not keep the
            // previous table.
            signals_.Clear();
            ConnectionState = ConnectionState.CONNECTING;
            try
            {
                // The reply is read in the order the module writes it: a mode byte, two 32-bit
                // revisions, then two length-prefixed strings as BinaryReader reads them.
                BinaryReader reply = Request(0x01, w => w.Write(accessLevel));
                ModuleOperatingMode = (ModuleOperatingMode)reply.ReadByte();
                HwMajRev = reply.ReadUInt32();
                HwMinRev = reply.ReadInt32();
                SwIdTxt = reply.ReadString();
                CalIdTxt = reply.ReadString();
                // Signals are fetched only in application mode; in any other mode the table stays
                // empty and GetSignals returns nothing.
                if (ModuleOperatingMode == ModuleOperatingMode.APPLICATION)
                {
                    reply = Request(0x02);
                    // The reply holds a count and then one XML string per signal; a repeated name
                    // keeps the last description.
                    for (int count = reply.ReadInt32(); count > 0; count--)
                    {
                        SignalInfo info = SignalInfo.FromXml(reply.ReadString());
                        signals_[info.Name] = info;
                    }
                }
            }
            catch (IOException ex)
            {
                // I/O failures here are no answer, a refusal, or a reply cut short
                // (EndOfStreamException is an IOException); the state goes back to DISCONNECTED
                // before the connect error is thrown.
                ConnectionState = ConnectionState.DISCONNECTED;
                throw Fail(new UnableToConnectException(toolAddress, ecuAddress, accessLevel, ex.Message));
            }
            ConnectionState = ConnectionState.CONNECTED;
            Tell(String.Format("Connected to module 0x{0:X2} in {1}.", ecuAddress, ModuleOperatingMode), Severity.INFORMATION);
        }

        /// <inheritdoc/>
        public void Disconnect()
        {
            // Disconnect sends nothing to the module; it only changes the state and tells the
            // user, and only once.
            if (ConnectionState == ConnectionState.DISCONNECTED)
                return;
            ConnectionState = ConnectionState.DISCONNECTED;
            Tell(String.Format("Disconnected from module 0x{0:X2}.", ecuAddress_), Severity.INFORMATION);
        }

        /// <inheritdoc/>
        public Dictionary<String, ISignalInfo> GetSignals()
        {
            CheckConnected();
            // A copy, so callers cannot change the table Connect built; the descriptions
            // themselves are shared.
            return new Dictionary<String, ISignalInfo>(signals_);
        }

        /// <inheritdoc/>
        public ISignalInfo GetSignalInfo(String signalName)
        {
            CheckConnected();
            ISignalInfo info;
            if (!signals_.TryGetValue(signalName, out info))
                throw Fail(new KeyNotFoundException(String.Format("The module has no signal '{0}'.", signalName)));
            return info;
        }

        /// <inheritdoc/>
        public ISignalValue GetSignalValue(String name)
        {
            ISignalInfo info = GetSignalInfo(name);
            // The level is checked before any request, so a refused read sends no frames.
            if (info.ReadAccessLevel > accessLevel_)
                throw Fail(new UnauthorizedAccessException(String.Format("Reading {0} needs access level {1}.", name, info.ReadAccessLevel)));
            // Read fetches the raw bytes, the converter turns them into element texts, and they
            // are joined with commas; elements 1, 2.5 and 3 become "1,2.5,3".
            return new SignalValue(info, String.Join(",", new ValueConverter(info).ConvertString(Read(info))));
        }

        /// <inheritdoc/>
        public ISignalValue GetArraySignalValue(String name, Int32 row, Int32 col)
        {
            ISignalValue value = GetSignalValue(name);
            // The whole value is read and one element picked; Index counts row by row, so in a 3
            // by 4 table [1, 2] is element 6.
            return new SignalValue(value.SignalInfo, value.Value.Split(',')[Index(value.SignalInfo, row, col)]);
        }

        /// <inheritdoc/>
        public ISignalValue SetSignalValue(ISignalInfo signal, object newValue)
        {
            // An index of -1 tells Write to replace the whole value.
            return Write(signal, -1, newValue);
        }

        /// <inheritdoc/>
        public ISignalValue SetArraySignalValue(ISignalInfo signal, Int32 row, Int32 col, object newValue)
        {
            return Write(signal, Index(signal, row, col), newValue);
        }

        /// <inheritdoc/>
        public void Reflash(String packageFileName)
        {
            // Reuses the addresses of the last Connect or Reflash.
            Reflash(toolAddress_, ecuAddress_, packageFileName);
        }

        /// <inheritdoc/>
        public void Reflash(int toolAddress, int ecuAddress, String packageFileName)
        {
            if (reflashing_)
                throw Fail(new ReflashInProgressException());
            // The package is read before the connection is checked, so a missing or bad package is
            // reported even when not connected.
            byte[] image = ReadPackage(packageFileName);
            if (ConnectionState != ConnectionState.CONNECTED)
                throw Fail(new NotConnectedException());
            if (toolAddress < 0x00 || toolAddress > 0xFF)
                throw Fail(new ArgumentOutOfRangeException(nameof(toolAddress)));
            if (ecuAddress < 0x00 || ecuAddress > 0xFD)
                throw Fail(new ArgumentOutOfRangeException(nameof(ecuAddress)));
            PackageFileName = packageFileName;
            toolAddress_ = toolAddress;
            ecuAddress_ = ecuAddress;
            // Cleared here so a cancel left from an earlier run does not stop this one.
            cancel_ = false;
            reflashing_ = true;
            int percent = 0;
            try
            {
                // INITIALIZING and SOFTBOOT are reported back to back at 0%; only the blocks move
                // the percent.
                Report(ReflashState.INITIALIZING, percent);
                Report(ReflashState.SOFTBOOT, percent);
                Request(0x10);
                Report(ReflashState.ERASING, percent);
                Request(0x11);
                // Cancel is checked before each block, the first included, so a run stops between
                // requests, never inside one; the return still runs finally, which disconnects. An
                // empty image breaks out at once.
                for (int offset = 0; ; offset += BlockSize)
                {
                    if (cancel_)
                    {
                        Report(ReflashState.CANCELLED, percent);
                        return;
                    }
                    if (offset >= image.Length)
                        break;
                    int length = Math.Min(BlockSize, image.Length - offset);
                    Request(0x12, w => { w.Write(length); w.Write(image, offset, length); });
                    // Percent counts bytes sent: a 600-byte image reports 42, 85 and then 100
                    // after blocks of 256, 256 and 88.
                    percent = (offset + length) * 100 / image.Length;
                    Report(ReflashState.APPLICATION, percent);
                }
                Report(ReflashState.SHUTTINGDOWN, percent);
                Request(0x13);
                Report(ReflashState.FINISHED, percent);
            }
            catch (IOException ex)
            {
                // An I/O failure in any step ends the run with an ERROR report carrying its text;
                // it is not rethrown, so the caller learns of it from the reports.
                Report(ReflashState.ERROR, percent, new InvalidReflashMessageException(ex.Message));
            }
            finally
            {
                // The flag is cleared before Disconnect, and every run that gets this far leaves
                // the module disconnected, so a caller must Connect again before reading signals,
                // as the example does.
                reflashing_ = false;
                Disconnect();
            }
        }

        /// <inheritdoc/>
        public void CancelReflash()
        {
            // A cancel outside a reflash is ignored, so it cannot stop a later run.
            if (reflashing_)
                cancel_ = true;
        }

        /// <inheritdoc/>
        public void AcceptProtocolMessage(UInt32 id, Boolean extended, Byte[] data, Byte messageLength)
        {
            // Only extended frames with the reply identifier for the current addresses are taken;
            // other traffic on the bus is ignored.
            if (!extended || id != (BaseId | (UInt32)toolAddress_ << 8 | (UInt32)ecuAddress_))
                return;
            // Replies are queued only when whole.
            byte[] message = Collect(pending_, data, messageLength);
            if (message != null)
                replies_.Add(message);
        }

        /// <summary>
        /// Stops a running reflash and ends the connection.
        /// </summary>
        public void Dispose()
        {
            // Cancel first, so a running loop stops at its next block; Disconnect then does
            // nothing if the state is already DISCONNECTED.
            CancelReflash();
            Disconnect();
        }

        /// <summary>
        /// Cuts a message into the frames that carry it: each 8 bytes of data, the first byte 1 on the
        /// last piece and 0 before it, then up to 7 bytes of the message.
        /// </summary>
        internal static IEnumerable<ProtocolMessageEventArgs> ToFrames(UInt32 id, byte[] message)
        {
            // A 10-byte message goes out as two frames: flag 0 with bytes 0 to 6 and length 8,
            // then flag 1 with bytes 7 to 9 and length 4; the unused data bytes stay zero. An
            // empty message yields no frames.
            for (int offset = 0; offset < message.Length; offset += 7)
            {
                int length = Math.Min(7, message.Length - offset);
                byte[] data = new byte[8];
                data[0] = (byte)(offset + length == message.Length ? 1 : 0);
                Array.Copy(message, offset, data, 1, length);
                yield return new ProtocolMessageEventArgs(true, id, data, (byte)(1 + length));
            }
        }

        /// <summary>
        /// Adds a frame's piece to the message being received; returns the whole message on its last
        /// piece, else null. A frame without data is passed over.
        /// </summary>
        internal static byte[] Collect(MemoryStream pending, byte[] data, byte messageLength)
        {
            // messageLength counts the flag byte, so it must be 1 to data.Length; a frame outside
            // that adds nothing and leaves the pending pieces as they are.
            if (data == null || messageLength < 1 || messageLength > data.Length)
                return null;
            // A length of 1 adds no bytes, but its final flag still ends the message.
            pending.Write(data, 1, messageLength - 1);
            if (data[0] != 1)
                return null;
            byte[] message = pending.ToArray();
            // Emptied so the next reply starts fresh.
            pending.SetLength(0);
            return message;
        }

        /// <summary>
        /// Sends one request and returns a reader over its reply: the service byte, then whatever
        /// fields writes, framed and raised through NewProtocolMessage.
        /// </summary>
        private BinaryReader Request(byte service, Action<BinaryWriter> fields = null)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(message);
            writer.Write(service);
            fields?.Invoke(writer);
            byte[] stale;
            // Replies already queued are thrown away before sending, so the reply taken below
            // answers this request and not an earlier one.
            while (replies_.TryTake(out stale))
            {
            }
            foreach (ProtocolMessageEventArgs frame in ToFrames(BaseId | (UInt32)ecuAddress_ << 8 | (UInt32)toolAddress_, message.ToArray()))
                NewProtocolMessage?.Invoke(this, frame);
            byte[] reply;
            // Waits at most 1000 ms; no answer becomes an IOException, which Connect and Reflash
            // turn into their own failures.
            if (!replies_.TryTake(out reply, 1000))
                throw Fail(new IOException(String.Format("Module 0x{0:X2} did not answer service 0x{1:X2}.", ecuAddress_, service)));
            BinaryReader reader = new BinaryReader(new MemoryStream(reply));
            // A reply whose first byte is 0x7F is a refusal: the next byte is skipped and a
            // length-prefixed string becomes the IOException's text. Any other reply is returned
            // with its first byte already read, ready for the fields.
            if (reader.ReadByte() == 0x7F)
            {
                reader.ReadByte();
                throw Fail(new IOException(reader.ReadString()));
            }
            return reader;
        }

        /// <summary>
        /// The cast needs a description that implements IInternalSignalInfo, as SignalInfo does;
        /// the reply is a 32-bit length and then that many bytes.
        /// </summary>
        private byte[] Read(ISignalInfo info)
        {
            IInternalSignalInfo signal = (IInternalSignalInfo)info;
            BinaryReader reply = Request(0x03, w => { w.Write(signal.Table); w.Write(signal.Item); });
            return reply.ReadBytes(reply.ReadInt32());
        }

        /// <summary>
        /// Writes the whole value, or with an index the one element there, and reads it back.
        /// </summary>
        private ISignalValue Write(ISignalInfo signal, int index, object newValue)
        {
            // The description is looked up again by name, so the access level and converter come
            // from the connected module's table, and the connection is checked too.
            ISignalInfo info = GetSignalInfo(signal.Name);
            if (info.WriteAccessLevel > accessLevel_)
                throw Fail(new UnauthorizedAccessException(String.Format("Writing {0} needs access level {1}.", info.Name, info.WriteAccessLevel)));
            byte[] raw;
            try
            {
                // The value is turned into invariant text and split at commas, so an array may be
                // given as "1,2,3".
                raw = new ValueConverter(info).ConvertString(Convert.ToString(newValue, CultureInfo.InvariantCulture).Split(','));
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException)
            {
                throw Fail(ex);
            }
            // For one element, the converted bytes are laid over the current raw value at index
            // times their length; with two-byte elements, index 3 lands at byte 6.
            if (index >= 0)
            {
                byte[] whole = Read(info);
                Array.Copy(raw, 0, whole, index * raw.Length, raw.Length);
                raw = whole;
            }
            IInternalSignalInfo target = (IInternalSignalInfo)info;
            // The write carries table, item, a 32-bit length and the bytes; the value is then read
            // back, so the result shows what the module holds.
            Request(0x04, w => { w.Write(target.Table); w.Write(target.Item); w.Write(raw.Length); w.Write(raw); });
            return GetSignalValue(info.Name);
        }

        private int Index(ISignalInfo info, int row, int col)
        {
            // Both indices must lie inside RowLen by ColLen; elements are counted row by row.
            if (row < 0 || row >= info.RowLen || col < 0 || col >= info.ColLen)
                throw Fail(new ArgumentOutOfRangeException(nameof(row), String.Format("{0} has no element [{1}, {2}].", info.Name, row, col)));
            return row * info.ColLen + col;
        }

        private byte[] ReadPackage(String packageFileName)
        {
            String fullPath = Path.GetFullPath(packageFileName);
            if (!File.Exists(fullPath))
                throw Fail(new PackageNotFoundException(fullPath));
            try
            {
                using (ZipArchive package = ZipFile.OpenRead(fullPath))
                {
                    // The image is the bytes of the package's build.xml entry, taken as they are;
                    // a package without that entry is refused.
                    ZipArchiveEntry build = package.GetEntry("build.xml");
                    if (build == null)
                        throw Fail(new InvalidPackageException(fullPath));
                    using (Stream input = build.Open())
                    using (MemoryStream image = new MemoryStream())
                    {
                        input.CopyTo(image);
                        return image.ToArray();
                    }
                }
            }
            catch (InvalidDataException ex)
            {
                throw Fail(new InvalidPackageException(fullPath, ex));
            }
        }

        private void CheckConnected()
        {
            // Reflash is checked first, so signal calls during a run get
            // ReflashInProgressException even though the state still reads CONNECTED.
            if (reflashing_)
                throw Fail(new ReflashInProgressException());
            if (ConnectionState != ConnectionState.CONNECTED)
                throw Fail(new NotConnectedException());
        }

        private void Report(ReflashState state, int percent, Exception ex = null)
        {
            ReflashMessage?.Invoke(this, new ReflashEventArgs(state, percent, ex));
        }

        /// <summary>
        /// Tells the user the error's text and hands the exception back for the caller to throw, so
        /// one line both reports and throws.
        /// </summary>
        private Exception Fail(Exception ex)
        {
            Tell(ex.Message, Severity.ERROR);
            return ex;
        }

        private void Tell(String message, Severity severity)
        {
            UserMessage?.Invoke(this, new MessageEventArgs(message, severity));
        }
    }
}
