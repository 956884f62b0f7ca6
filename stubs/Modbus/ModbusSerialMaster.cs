// Stand-in for NModbus4's Modbus.Device.ModbusSerialMaster (NModbus4 is not served here).
// Only the members talleza calls: an RTU master over a System.IO.Ports.SerialPort,
// functions 3, 4 and 16, with CRC-16 (Modbus), timeouts and retries.
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Modbus.Device
{
    public class ModbusSerialTransport
    {
        private readonly SerialPort port;

        internal ModbusSerialTransport(SerialPort port)
        {
            this.port = port;
        }

        public int ReadTimeout { get { return port.ReadTimeout; } set { port.ReadTimeout = value; } }

        public int WriteTimeout { get { return port.WriteTimeout; } set { port.WriteTimeout = value; } }

        /// <summary>
        /// Retries starts at 0 in this stub, so a failed exchange is not repeated unless it is set.
        /// NModbus4's transport defaults to three retries.
        /// </summary>
        public int Retries { get; set; }

        public int WaitToRetryMilliseconds { get; set; }

        internal byte[] Exchange(byte[] request, int replyLength)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return ExchangeOnce(request, replyLength);
                }
                catch (Exception) when (attempt < Retries)
                {
                    Thread.Sleep(WaitToRetryMilliseconds);
                }
            }
        }

        private byte[] ExchangeOnce(byte[] request, int replyLength)
        {
            byte[] frame = new byte[request.Length + 2];
            Array.Copy(request, frame, request.Length);
            ushort crc = Crc(frame, request.Length);
            frame[request.Length] = (byte)(crc & 0xFF);
            frame[request.Length + 1] = (byte)(crc >> 8);
            port.DiscardInBuffer();
            port.Write(frame, 0, frame.Length);

            byte[] head = ReadExactly(3);
            if (head[0] != request[0] || (head[1] & 0x7F) != request[1])
                throw new IOException("Modbus: unexpected reply");
            byte[] reply = new byte[(head[1] & 0x80) != 0 ? 5 : replyLength + 2];
            Array.Copy(head, reply, 3);
            Array.Copy(ReadExactly(reply.Length - 3), 0, reply, 3, reply.Length - 3);
            ushort got = (ushort)(reply[reply.Length - 2] | reply[reply.Length - 1] << 8);
            if (got != Crc(reply, reply.Length - 2))
                throw new IOException("Modbus: CRC error");
            // A slave exception reply surfaces here as a plain IOException, whereas NModbus4
            // throws its SlaveException.
            if ((head[1] & 0x80) != 0)
                throw new IOException("Modbus: exception " + head[2]);
            return reply;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
                read += port.Read(buffer, read, count - read);
            return buffer;
        }

        internal static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)(crc >> 1 ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }

    public class ModbusSerialMaster
    {
        private ModbusSerialMaster(SerialPort port)
        {
            Transport = new ModbusSerialTransport(port);
        }

        public ModbusSerialTransport Transport { get; private set; }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(serialPort);
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(slaveAddress, 3, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(slaveAddress, 4, startAddress, numberOfPoints);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            byte[] request = new byte[7 + data.Length * 2];
            request[0] = slaveAddress;
            request[1] = 16;
            PutWord(request, 2, startAddress);
            PutWord(request, 4, (ushort)data.Length);
            request[6] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
                PutWord(request, 7 + i * 2, data[i]);
            byte[] reply = Transport.Exchange(request, 6);
            if (reply[2] != request[2] || reply[3] != request[3] || reply[4] != request[4] || reply[5] != request[5])
                throw new IOException("Modbus: unexpected reply");
        }

        /// <summary>
        /// There is no range check on numberOfPoints here. NModbus4 rejects counts above 125 with
        /// an ArgumentException.
        /// </summary>
        private ushort[] ReadRegisters(byte slaveAddress, byte function, ushort startAddress, ushort numberOfPoints)
        {
            byte[] request = new byte[6];
            request[0] = slaveAddress;
            request[1] = function;
            PutWord(request, 2, startAddress);
            PutWord(request, 4, numberOfPoints);
            byte[] reply = Transport.Exchange(request, 3 + numberOfPoints * 2);
            if (reply[2] != numberOfPoints * 2)
                throw new IOException("Modbus: unexpected length");
            ushort[] words = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                words[i] = (ushort)(reply[3 + i * 2] << 8 | reply[4 + i * 2]);
            return words;
        }

        private static void PutWord(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)(value & 0xFF);
        }
    }
}
