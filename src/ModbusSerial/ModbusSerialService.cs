/*
 * Keeps one process-wide serial port and one Modbus RTU master built on it, both created lazily on
 * first request. It exposes port open and close, plus register reads and writes addressed to the
 * unit in DeviceConfig.DeviceSettings.Addr. OpenPort copies the port name, baud rate and a parity
 * index from DeviceConfig.DeviceSettings and must succeed before the register calls can reach a
 * device. The register methods catch exceptions, log the message to the console and return null or
 * false instead of throwing.
 */
using System.IO.Ports;
using Modbus.Device;

namespace ModbusSerial
{
    class ModbusSerialService
    {
        /// <summary>
        /// This port is created on the first GetSerialPort call and reused for the rest of the
        /// process. The Modbus master wraps this same instance.
        /// </summary>
        private static SerialPort serialPort;
        private static ModbusSerialMaster modbusMaster;

        public static SerialPort GetSerialPort()
        {
            if (serialPort == null)
            {
                serialPort = new SerialPort();
            }
            return serialPort;
        }

        public static string[] GetAvailablePorts()
        {
            string[] ports = SerialPort.GetPortNames();
            System.Array.Sort(ports);
            return ports;
        }

        public static ModbusSerialMaster GetModbusMaster()
        {
            if (modbusMaster == null)
            {
                // The master is bound to the shared port object when created, so later OpenPort
                // settings apply to it without recreating the master.
                modbusMaster = ModbusSerialMaster.CreateRtu(GetSerialPort());
                // With 100 ms timeouts and zero retries, an absent or silent device fails fast
                // with an exception, which the register methods catch.
                modbusMaster.Transport.ReadTimeout = 100;
                modbusMaster.Transport.WriteTimeout = 100;
                modbusMaster.Transport.Retries = 0;
                modbusMaster.Transport.WaitToRetryMilliseconds = 100;
            }
            return modbusMaster;
        }

        public static bool IsPortOpen()
        {
            return GetSerialPort().IsOpen;
        }

        public static bool OpenPort()
        {
            try
            {
                // Settings are applied before Open. Any exception, such as an unknown name, a busy
                // port, or changing PortName while the port is already open, is swallowed and
                // reported only as false.
                GetSerialPort().PortName = DeviceConfig.DeviceSettings.Port;
                GetSerialPort().BaudRate = DeviceConfig.DeviceSettings.Baud;
                GetSerialPort().Parity = ToParity(DeviceConfig.DeviceSettings.Parity);
                GetSerialPort().DataBits = 8;
                GetSerialPort().StopBits = StopBits.One;
                GetSerialPort().Open();
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Maps a stored index to Parity: 1 gives Odd, 2 gives Even and 3 gives Space. Any other
        /// value, including 0 or an out-of-range number, gives None.
        /// </summary>
        private static Parity ToParity(int index)
        {
            Parity parity;
            switch (index)
            {
                case 1:
                    parity = Parity.Odd;
                    break;
                case 2:
                    parity = Parity.Even;
                    break;
                case 3:
                    parity = Parity.Space;
                    break;
                default:
                    parity = Parity.None;
                    break;
            }
            return parity;
        }

        public static void ClosePort()
        {
            GetSerialPort().Close();
        }

        public static ushort[] ReadInputRegisters(ushort address, ushort count)
        {
            try
            {
                // The unit id comes from settings on every call. A timeout or protocol error
                // yields null, so callers must test the result before indexing it.
                return GetModbusMaster().ReadInputRegisters(DeviceConfig.DeviceSettings.Addr, address, count);

            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception.Message);
            }
            return null;
        }

        public static ushort[] ReadHoldingRegisters(ushort address, ushort count)
        {
            try
            {
                return GetModbusMaster().ReadHoldingRegisters(DeviceConfig.DeviceSettings.Addr, address, count);
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception.Message);
            }
            return null;
        }

        public static bool WriteHoldingRegisters(ushort address, ushort[] values)
        {
            try
            {
                // The result is true only when the write completes without an exception. Any
                // failure is logged and reported as false.
                GetModbusMaster().WriteMultipleRegisters(DeviceConfig.DeviceSettings.Addr, address, values);
                return true;
            }
            catch (System.Exception exception)
            {
                System.Console.WriteLine(exception.Message);
            }
            return false;
        }
    }
}
