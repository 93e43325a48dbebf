// Stand-in for the module on the CAN bus (a device). It keeps its mode, image, build and signal values
// in memory and works the protocol's services for real, answering at once inside Accept.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using RaptorInterfaceLibrary;
using SelviTia.Interfaces;

namespace Stubs
{
    /// <summary>
    /// A module on the bus: blank (HARDBOOT, no build) until a reflash gives it one.
    /// </summary>
    public class Module
    {
        private const UInt32 BaseId = 0x18DA0000;

        private readonly int ecuAddress_;
        private readonly UInt32 hwMajRev_;
        private readonly Int32 hwMinRev_;
        private readonly MemoryStream pending_ = new MemoryStream();
        private readonly MemoryStream image_ = new MemoryStream();
        private ModuleOperatingMode mode_ = ModuleOperatingMode.HARDBOOT;
        private XElement build_;

        /// <summary>
        /// Create a blank module at the given address.
        /// </summary>
        public Module(int ecuAddress, UInt32 hwMajRev, Int32 hwMinRev)
        {
            this.ecuAddress_ = ecuAddress;
            this.hwMajRev_ = hwMajRev;
            this.hwMinRev_ = hwMinRev;
        }

        /// <summary>
        /// The frames the module sends.
        /// </summary>
        public event EventHandler<ProtocolMessageEventArgs> Reply;

        /// <summary>
        /// A frame from the bus; only frames sent to this module's address are taken.
        /// </summary>
        public void Accept(ProtocolMessageEventArgs frame)
        {
            if (!frame.Extended || (frame.ID & 0xFFFFFF00) != (BaseId | (UInt32)ecuAddress_ << 8))
                return;
            byte[] request = RIL.Collect(pending_, frame.Data, frame.MessageLength);
            if (request == null)
                return;
            MemoryStream reply = new MemoryStream();
            try
            {
                Answer(new BinaryReader(new MemoryStream(request)), new BinaryWriter(reply));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
            {
                reply.SetLength(0);
                BinaryWriter refusal = new BinaryWriter(reply);
                refusal.Write((byte)0x7F);
                refusal.Write(request[0]);
                refusal.Write(ex.Message);
            }
            foreach (ProtocolMessageEventArgs answer in RIL.ToFrames(BaseId | (frame.ID & 0xFF) << 8 | (UInt32)ecuAddress_, reply.ToArray()))
                Reply?.Invoke(this, answer);
        }

        private void Answer(BinaryReader request, BinaryWriter reply)
        {
            byte service = request.ReadByte();
            reply.Write((byte)(service | 0x40));
            switch (service)
            {
                case 0x01:
                    request.ReadInt32();
                    reply.Write((byte)mode_);
                    reply.Write(hwMajRev_);
                    reply.Write(hwMinRev_);
                    reply.Write((String)build_?.Attribute("SwIdTxt") ?? String.Empty);
                    reply.Write((String)build_?.Attribute("CalIdTxt") ?? String.Empty);
                    break;
                case 0x02:
                    Need(ModuleOperatingMode.APPLICATION);
                    reply.Write(build_.Elements("Signal").Count());
                    foreach (XElement signal in build_.Elements("Signal"))
                    {
                        XElement info = new XElement(signal);
                        info.Attribute("Raw").Remove();
                        reply.Write(info.ToString());
                    }
                    break;
                case 0x03:
                    Need(ModuleOperatingMode.APPLICATION);
                    byte[] value = Convert.FromHexString((String)Find(request).Attribute("Raw"));
                    reply.Write(value.Length);
                    reply.Write(value);
                    break;
                case 0x04:
                    Need(ModuleOperatingMode.APPLICATION);
                    XElement target = Find(request);
                    byte[] written = request.ReadBytes(request.ReadInt32());
                    if (written.Length != Convert.FromHexString((String)target.Attribute("Raw")).Length)
                        throw new InvalidOperationException("The value's length does not match the signal's.");
                    target.SetAttributeValue("Raw", Convert.ToHexString(written));
                    break;
                case 0x10:
                    mode_ = ModuleOperatingMode.SOFTBOOT;
                    break;
                case 0x11:
                    Need(ModuleOperatingMode.SOFTBOOT);
                    image_.SetLength(0);
                    build_ = null;
                    break;
                case 0x12:
                    Need(ModuleOperatingMode.SOFTBOOT);
                    byte[] block = request.ReadBytes(request.ReadInt32());
                    image_.Write(block, 0, block.Length);
                    break;
                case 0x13:
                    Need(ModuleOperatingMode.SOFTBOOT);
                    Run();
                    break;
                default:
                    throw new InvalidOperationException(String.Format("Unknown service 0x{0:X2}.", service));
            }
        }

        private void Need(ModuleOperatingMode mode)
        {
            if (mode_ != mode)
                throw new InvalidOperationException(String.Format("The module is in {0}, not {1}.", mode_, mode));
        }

        private XElement Find(BinaryReader request)
        {
            int table = request.ReadInt32();
            int item = request.ReadInt32();
            return build_.Elements("Signal").FirstOrDefault(s => (int)s.Attribute("Table") == table && (int)s.Attribute("Item") == item)
                ?? throw new InvalidOperationException(String.Format("No signal at table {0}, item {1}.", table, item));
        }

        /// <summary>
        /// Runs the image: APPLICATION when it reads as a build, else HARDBOOT.
        /// </summary>
        private void Run()
        {
            build_ = null;
            mode_ = ModuleOperatingMode.HARDBOOT;
            try
            {
                XElement build = XElement.Load(new MemoryStream(image_.ToArray()));
                if (build.Name == "Build")
                {
                    build_ = build;
                    mode_ = ModuleOperatingMode.APPLICATION;
                }
            }
            catch (XmlException)
            {
            }
        }
    }
}
