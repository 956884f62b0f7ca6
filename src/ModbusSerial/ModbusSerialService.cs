using System.IO.Ports;
using Modbus.Device;

namespace ModbusSerial
{
    class ModbusSerialService
    {
        private static SerialPort serialPort;
        private static ModbusSerialMaster modbusMaster;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SerialPort GetSerialPort()
        {
            if (serialPort == null)
            {
                serialPort = new SerialPort();
            }
            return serialPort;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] GetAvailablePorts()
        {
            string[] ports = SerialPort.GetPortNames();
            System.Array.Sort(ports);
            return ports;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ModbusSerialMaster GetModbusMaster()
        {
            if (modbusMaster == null)
            {
                modbusMaster = ModbusSerialMaster.CreateRtu(GetSerialPort());
                modbusMaster.Transport.ReadTimeout = 100;
                modbusMaster.Transport.WriteTimeout = 100;
                modbusMaster.Transport.Retries = 0;
                modbusMaster.Transport.WaitToRetryMilliseconds = 100;
            }
            return modbusMaster;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsPortOpen()
        {
            return GetSerialPort().IsOpen;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool OpenPort()
        {
            try
            {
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


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Parity ToParity(int a)
        {
            Parity parity;
            switch (a)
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

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ClosePort()
        {
            GetSerialPort().Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ushort[] ReadInputRegisters(ushort a, ushort b)
        {
            try
            {
                return GetModbusMaster().ReadInputRegisters(DeviceConfig.DeviceSettings.Addr, a, b);

            }
            catch (System.Exception Exception)
            {
                System.Console.WriteLine(Exception.Message);
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ushort[] ReadHoldingRegisters(ushort a, ushort b)
        {
            try
            {
                return GetModbusMaster().ReadHoldingRegisters(DeviceConfig.DeviceSettings.Addr, a, b);
            }
            catch (System.Exception Exception)
            {
                System.Console.WriteLine(Exception.Message);
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool WriteHoldingRegisters(ushort a, ushort[] b)
        {
            try
            {
                GetModbusMaster().WriteMultipleRegisters(DeviceConfig.DeviceSettings.Addr, a, b);
                return true;
            }
            catch (System.Exception Exception)
            {
                System.Console.WriteLine(Exception.Message);
            }
            return false;
        }
    }
}
