using System;
using System.Collections.Generic;
using System.IO;

namespace SelviTia.Interfaces
{
    /// <summary>
    /// The ISelviTia is the main entry point into the flash and signal
    /// interfacing library. An object that conforms to this interface can be used to:
    /// <list type="bullet">
    /// <item>connect to modules with or without specific .rpg build packages enforced;</item>
    /// <item>retrieve information about signal values on the connected module;</item>
    /// <item>access c-calibration signal values on the connected module;</item>
    /// <item>retrieve information about the states of the connection and reflash operations of the currently connected module;</item>
    /// <item>perform reflashes on the currently connected to module.</item>
    /// </list>
    /// </summary>
    public interface ISelviTia : IDisposable
    {
        /// <summary>
        /// An event that is raised whenever this library needs to communicate information to consumers.
        /// Primarily, this event is raised during non-user-inducing commmunications with a module, 
        /// and consumers can use the information contained inside the event's arguments object to log information about the operation.
        /// Errors raised by operations inside this object will raise
        /// this event with Severity.Error.
        /// If this event wasn't raised but an error was raised,
        /// as a last resort the function may throw an exception.
        /// </summary>
        event EventHandler<MessageEventArgs> UserMessage;

        /// <summary>
        /// Connect to a CAN module using the specified CAN address. This function attempts to locate 
        /// a single-module Tool/ECU pair on an already-opened CAN stream connection. The connection to that 
        /// CAN stream connection should be established prior to using this function, which is designed specifically 
        /// for BIP module environment where the programmer eeprom bus is connected directly to the PC (not proxied) 
        /// and there is only one module that needs to be accessed at any given time.
        /// </summary>
        /// <param name="toolAddress">The CAN address of the device which is the source
        /// of communication. Previous developers used 0xF5 as the tool ID.
        /// 0x00 - 0xFF supported, 0x00 reserved, 0xff reserved.
        /// 
        /// Previous devs used to require that "Interface.Open" gets called before it would establish a connection.
        /// For the NetworkInterface, the connection is initiated before this class is ever introduced.
        /// 
        /// Tool addresses are 7-bit (128?) addresses that can range from 0x00 to 0xFF.
        /// LorlaVex addresses (0x00 - 0xF4) are assigned at 0x03 by default.
        /// Baseline derivative super loggers are 0xF5 by default.
        /// </param>
        /// 
        /// 
        /// <param name="ecuAddress">The CAN address of the device this module is communicating to. 
        /// For super loggers, this is usually 0x10.
        /// Socket access addresses:
        /// 0x01: Tooling only
        /// 0x02: Logging and tooling
        /// 0x03: Protected logging and complete tooling
        /// 0x04: Protected logging and complete tooling, with ability to change access levels
        /// </param>
        /// 
        /// 
        /// <param name="accessLevel">Sets the access level that the device will communicated with. 
        /// This is more of a legacy setting now.</param>
        void Connect(Int32 toolAddress, Int32 ecuAddress, Int32 accessLevel);

        /// <summary>
        /// Enumerate the signals on the current module. 
        /// The key is the signal name and the value is the signal parameters
        /// </summary>
        /// <returns>A key-value pair containing the signal names and the signal parameters.</returns>
        /// <exception cref="NotConnectedException">no connection with a module has been established.</exception>
        Dictionary<String, ISignalInfo> GetSignals();

        /// <summary>
        /// Retrieve the signal info from the current module for the given signal.
        /// </summary>
        /// <param name="signalName">The signal name to get the information from.</param>
        /// <returns>Signal information for the specified name.</returns>
        /// <exception cref="NotConnectedException">no connection with a module has been established.</exception>
        ISignalInfo GetSignalInfo(String signalName);

        /// <summary>
        /// Get the value of the specified signal from the currently connected calibration.
        /// This may return a single value or an array, depending on the parameter type..
        /// </summary>
        /// <param name="name">The signal to return the value for.</param>
        /// <returns>The value of the signal, stored as a string.</returns>
        /// <exception cref="NotConnectedException">no connection with a module has been established.</exception>
        ISignalValue GetSignalValue(String name);

        /// <summary>
        /// Get a specific value from an arrayed signal on the current calibration.
        /// </summary>
        /// <param name="name">The signal that has an array that the user wants to retrieve. 
        ///     For multi-dimensional arrays, the signal should contain a comma to signify it being square.
        ///     For example, a 5x5 square array would initialize the signal value with "5,5".</param>
        /// <param name="row">The array row to retrieve; from zero to the number of columns.</param>
        /// <param name="col">The array column to retrieve; from zero to the number of rows.</param>
        /// <returns>The single value from the array of the provided coordinates.</returns>
        /// <exception cref="NotConnectedException">no connection with a module has been established.</exception>
        ISignalValue GetArraySignalValue(String name, Int32 row, Int32 col);

        /// <summary>
        /// Set the value of a signal on the currently connected calibration. 
        /// ISignalValue instances should be obtained from GetSignals().
        /// </summary>
        /// <param name="signal">The value of the signal that the user is trying to set.</param>
        /// <param name="newValue">The new value of the signal to set, in String representation.</param>
        /// <returns>The value of the signal set, in String representation.</returns>
        /// <exception cref="IOException">A failure has happened in sending the signal value to the module.</exception>
        /// <exception cref="IOException">Unable to set the value of the signal on the module.</exception>
        ISignalValue SetSignalValue(ISignalInfo signal, object newValue);

        /// <summary>
        /// Set the value of a signal on the currently connected calibration. 
        /// ISignalValue instances should be obtained from GetSignals().
        /// </summary>
        /// <param name="signal">The value of the signal that the user is trying to set.</param>
        /// <param name="row">The row of the array to set.</param>
        /// <param name="col">The column of the array to set.</param>
        /// <param name="newValue">The new value of the signal to set, in String representation.</param>
        /// <returns>The value of the signal set, in String representation.</returns>
        /// <exception cref="IOException">A failure has happened in sending the signal value to the module.</exception>
        /// <exception cref="IOException">Unable to set the value of the signal on the module.</exception>
        ISignalValue SetArraySignalValue(ISignalInfo signal, Int32 row, Int32 col, object newValue);

        /// <summary>
        /// End the current module connection.
        /// If not connected, nothing happens.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Provide the current state of the module connection.
        /// </summary>
        ConnectionState ConnectionState { get; }

        /// <summary>
        /// An event that is raised whenever the library needs to communicate information about the current reflash operation.
        /// This includes things like progress and state, and also messages related to the reflash message.
        /// One can use the <see cref="ReflashEventArgs.State"/> to determine what to display to the user.
        /// If this event wasn't raised but an exception was raised this is a critical error, and the
        /// user needs to be notified of it in a way that can be easily shown to the user without any surprises. 
        /// In some cases, the function may throw an exception as a last resort.
        /// </summary>
        event EventHandler<ReflashEventArgs> ReflashMessage;

        /// <summary>
        /// User-sided version of reflashing; single-module only, no need to specify addresses.
        /// </summary>
        /// <param name="packageFileName">The name of the package file to use to reflash the module.</param>
        /// <exception cref="PackageNotFoundException">A package could not be found at the given location.</exception>
        void Reflash(String packageFileName);

        /// <summary>
        /// Reflash a module on the currently-open CAN network.
        /// </summary>
        /// <param name="toolAddress">The CAN address of the device which is the source
        /// of communication. Previous developers used 0xF5 as the tool ID.
        /// 0x00 - 0xFF supported, 0x00 reserved, 0xff reserved.
        /// 
        /// Previous devs used to require that "Interface.Open" gets called before it would establish a connection.
        /// For the NetworkInterface, the connection is initiated before this class is ever introduced.
        /// 
        /// Tool addresses are 7-bit (128?) addresses that can range from 0x00 to 0xFF.
        /// LorlaVex addresses (0x00 - 0xF4) are assigned at 0x03 by default.
        /// Baseline derivative super loggers are 0xF5 by default.
        /// </param>
        /// 
        /// 
        /// <param name="ecuAddress">The CAN address of the device this module is communicating to. 
        /// For super loggers, this is usually 0x10.
        /// Socket access addresses:
        /// 0x01: Tooling only
        /// 0x02: Logging and tooling
        /// 0x03: Protected logging and complete tooling
        /// 0x04: Protected logging and complete tooling, with ability to change access levels
        /// </param>
        /// <param name="packageFileName">The full file name of the package file to use to reflash the module.</param>
        /// 
        /// <exception cref="NotConnectedException">no connection with a module has been established.</exception>
        /// <exception cref="PackageNotFoundException">A package could not be found at the given location.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The CAN address can be anything between 0x00 and 0xff, the ECU address can by anything between 0x00 and 0xfd.</exception>
        void Reflash(int toolAddress, int ecuAddress, String packageFileName);

        /// <summary>
        /// Cancel a reflash operation that is in-progress.
        /// If a reflash operation is not in-progress, this function does nothing.
        /// Calling this function while in the middle of a sector erase may result in an incorrectly erased block,
        /// and thus inaccessible memory. Proceed with caution.
        /// </summary>
        void CancelReflash();

        /// <summary>
        /// An event that is raised whenever a new CAN protocol message needs to be parsed and addressed.
        /// The packet contains the header and the actual message split into it's CAN ID and CAN data.
        /// The data of the packet is read according to the message length; for example, if the message length was eight,
        /// the data section must contain a minimum of 8 bytes.
        /// </summary>
        event EventHandler<ProtocolMessageEventArgs> NewProtocolMessage;

        /// <summary>
        /// Is invoked whenever the message is sent to UI from NetCommClass.
        /// This function does not throw an exception whenever there is an invalid protocol message.
        /// </summary>
        /// <param name="id">CAN ID of the new message.</param>
        /// <param name="extended">Is the CAN message extended or not.</param>
        /// <param name="data">The new CAN packet data.</param>
        /// <param name="messageLength">The used length of the given CAN packet data.</param>
        void AcceptProtocolMessage(UInt32 id, Boolean extended, Byte[] data, Byte messageLength);

        /// <summary>
        /// Flag to indicate what to load in the UI.
        /// UI will load differently depending on whether it needs the RUI's flash port interface
        /// or the RUP's signals interface
        /// </summary>
        ModuleOperatingMode ModuleOperatingMode { get; }

        /// <summary>
        /// The software ID of the module.
        /// </summary>
        String SwIdTxt { get; }

        /// <summary>
        /// The calibration ID of the module.
        /// </summary>
        String CalIdTxt { get; }

        /// <summary>
        /// The hardware major revision of the module.
        /// </summary>
        UInt32 HwMajRev { get; }

        /// <summary>
        /// The hardware minor revision of the module.
        /// </summary>
        Int32 HwMinRev { get; }

        /// <summary>
        /// The package that is currently set up to use when reflashing.
        /// </summary>
        String PackageFileName { get; }
    }
}
