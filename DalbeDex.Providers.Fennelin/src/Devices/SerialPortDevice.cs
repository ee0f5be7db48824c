/*
 * Drives a memory-region device over a serial line using a fixed six-byte request header. Each
 * read or write of a region range is split into chunks of at most MaxDataLength, and each chunk is
 * sent as one packet, retried up to ResendCount times. BufferUpdate and DeviceUpdate run on a
 * background task: they call ValidatePort to open the port lazily, then loop over ReadPacket or
 * WritePacket, reporting percentage progress and the outcome to an optional Lua callback through
 * Module.Platform. ReadPacket and WritePacket lock the port object so concurrent tasks exchange
 * one packet at a time. Close releases the port, and the next update reopens it.
 */
using NLua;
using DalbeDex.Core;
using DalbeDex.Exceptions;
using DalbeDex.Providers.Fennelin.Modules;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DalbeDex.Providers.Fennelin.Devices
{
    public class SerialportDevice : Device
    {
        const int DEFAULT_BAUD_RATE = 38400;
        const int DEFAULT_DATA_BITS = 8;
        const Parity DEFAULT_PARITY = Parity.None;
        /// <summary>
        /// Used only as the full-progress value of 100 that is passed to callbacks, not as a time
        /// limit.
        /// </summary>
        const int TIMEOUT = 100;

        /// <summary>
        /// Null until ValidatePort opens it and again after Close. It is also the lock object for
        /// every exchange, so ReadPacket and WritePacket need ValidatePort to have run first.
        /// </summary>
        SerialPort _serialPort;

        #region Device protocol
        /// <summary>
        /// Builds the first header byte: bit 7 is the write flag, bits 6 to 4 are a fixed 101, and
        /// bits 3 to 0 hold the region, so only regions 0 to 15 fit. A negative region gives a
        /// 32-character binary string and also throws. Example: reading region 3 gives 01010011 =
        /// 0x53, and writing it gives 11010011 = 0xD3.
        /// </summary>
        private static byte GetSig(bool write, int region)
        {
            var bits = Convert.ToString(region, 2);

            while (bits.Length > 4)
                throw new Exception("Wrong region number");

            while (bits.Length < 4)
                bits = "0" + bits;

            bits = (write ? "1" : "0") + "101" + bits;

            return (byte)Convert.ToInt32(bits, 2);
        }

        /// <summary>
        /// The request is the signature, then the low three bytes of start from most to least
        /// significant (BitConverter lists the lowest byte first on a little-endian host), then the
        /// length as one byte, then a zero. Example: start 0x012345 gives 01 23 45. The reply
        /// header has the same size and carries its byte count at index 4.
        /// </summary>
        private static byte[] GetHeader(int region, int start, int length, bool write)
        {
            var addr = BitConverter.GetBytes(start);

            return new byte[]
            {
                GetSig(write, region),
                addr[2], addr[1], addr[0],
                (byte) length,
                0
            };
        }
        #endregion


        /// <summary>
        /// Read only when ValidatePort opens the port, so a change takes effect after Close.
        /// </summary>
        public string Port { get; set; }


        /// <summary>
        /// Only the baud rate gets a default here; data bits and parity are fixed in ValidatePort.
        /// </summary>
        public SerialportDevice(FennelinModule module) : base(module)
        {
            // Дефолтные настройки
            BaudRate = DEFAULT_BAUD_RATE;
        }


        /// <summary>
        /// Collects exactly count bytes, polling every millisecond and reading whatever is
        /// available into the unfilled tail. The deadline runs MessageTimeout milliseconds from
        /// tsStart, not from this call, so all Wait calls of one exchange share a single budget.
        /// When the deadline passes, the exception thrown is caught by the packet methods, which
        /// then retry.
        /// </summary>
        private byte[] Wait(int tsStart, int count, bool log)
        {
            var buf = new byte[count];
            var leftCount = count;

            while (System.Environment.TickCount - tsStart < MessageTimeout)
            {
                if (_serialPort.BytesToRead > 0)
                {
                    if (log) Module.Platform.Log("b2r before = " + _serialPort.BytesToRead);
                    // Read may return fewer bytes than asked; the offset count - leftCount keeps
                    // the earlier bytes in place.
                    leftCount -= _serialPort.Read(buf, count - leftCount, leftCount);
                    if (log) Module.Platform.Log("b2r after = " + _serialPort.BytesToRead);
                }

                if (leftCount > 0)
                    Thread.Sleep(1);
                else
                    return buf;
            }

            throw new Exception("timeout");
        }


        /// <summary>
        /// Lowercase hex with two characters per byte and no separator; for example, bytes 0x0A and
        /// 0xFF give "0aff".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            var hex = new StringBuilder(ba.Length * 2);

            foreach (var b in ba)
                hex.AppendFormat("{0:x2}", b);

            return hex.ToString();
        }


        /// <summary>
        /// Empties both port buffers after a failed attempt, so leftover reply bytes are not read
        /// as the next reply's header. Errors here are only printed, so the retry loop keeps going.
        /// </summary>
        private void DiscardFailedExchange(Exception e)
        {
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                Console.WriteLine(e);
            }
            catch (Exception d)
            {
                Console.WriteLine("discard error", d);
            }
        }


        /// <summary>
        /// Sends a read request and returns the data bytes, or null once every attempt has failed.
        /// Each attempt sends the header again and restarts the deadline.
        /// </summary>
        private byte[] ReadPacket(int region, int start, int length)
        {
            lock (_serialPort)
            {
                var log = LogProtocolRegions.IndexOf(region) >= 0;

                var header = GetHeader(region, start, length, false);

                for (var i = 0; i < ResendCount; i++)
                {
                    if (i > 0)
                        Module.Platform.Log("reread packet timeout = ", i + 1);

                    var tsStart = Environment.TickCount;
                    _serialPort.Write(header, 0, header.Length);
                    if (log) Module.Platform.Log("req        : " + ByteArrayToString(header));

                    try
                    {
                        // Without Duplex, the bytes just sent come back first; they are read and
                        // dropped before the real reply.
                        if (!Duplex)
                        {
                            Wait(tsStart, header.Length, log);
                            if (log) Module.Platform.Log("sim        : " + ByteArrayToString(header));
                        }

                        var resHeader = Wait(tsStart, header.Length, log);
                        if (log) Module.Platform.Log("res header : " + ByteArrayToString(resHeader));

                        // Byte 4 of the reply holds the number of data bytes. Zero means nothing
                        // came back, so the attempt pauses 500 ms and fails into a retry.
                        if (resHeader[4] == 0)
                        {
                            System.Threading.Thread.Sleep(500);
                            throw new Exception("No data read");
                        }

                        // The data count comes from the reply, not the request, so the caller has
                        // to compare lengths, as BufferUpdate does.
                        var resData = Wait(tsStart, resHeader[4], log);
                        if (log) Module.Platform.Log("res data   : " + ByteArrayToString(resData));

                        return resData;
                    }
                    catch (Exception e)
                    {
                        DiscardFailedExchange(e);
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Sends the header plus the local region's current bytes for the range. Returns the count
        /// the device reports in byte 4 of its reply, or 0 once every attempt has failed.
        /// </summary>
        private int WritePacket(int region, int start, int length)
        {
            lock (_serialPort)
            {
                var log = LogProtocolRegions.IndexOf(region) >= 0;

                var header = GetHeader(region, start, length, true);
                var body = Regions[region].Read(start, length);

                for (var i = 0; i < ResendCount; i++)
                {
                    if (i > 0)
                        Module.Platform.Log(string.Format("rewrite packet {0}", i + 1));

                    var tsStart = Environment.TickCount;
                    _serialPort.Write(header, 0, header.Length);
                    _serialPort.Write(body, 0, body.Length);
                    if (log) Module.Platform.Log(("req header : " + ByteArrayToString(header)));
                    if (log) Module.Platform.Log(("req data   : " + ByteArrayToString(body)));
                    try
                    {
                        // Without Duplex, the echo of both header and body is consumed before the
                        // reply header.
                        if (!Duplex)
                        {
                            var wHeader = Wait(tsStart, header.Length, log);
                            var wBody = Wait(tsStart, body.Length, log);
                            if (log) Module.Platform.Log(("sim header : " + ByteArrayToString(wHeader)));
                            if (log) Module.Platform.Log(("sim data   : " + ByteArrayToString(wBody)));
                        }
                        var header1 = Wait(tsStart, header.Length, log);
                        if (log) Module.Platform.Log(("res        : " + ByteArrayToString(header1)));

                        if (header1[4] == 0)
                        {
                            System.Threading.Thread.Sleep(500);
                            throw new Exception("No data write");
                        }

                        return header1[4];
                    }
                    catch (Exception e)
                    {
                        DiscardFailedExchange(e);
                    }
                }
            }

            return 0;
        }


        /// <summary>
        /// Does nothing when no port is open. Resetting the field to null lets ValidatePort open a
        /// fresh port later.
        /// </summary>
        public void Close()
        {
            if (_serialPort != null)
            {
                _serialPort.Close();
                _serialPort.Dispose();
                _serialPort = null;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            Close();
        }


        /// <summary>
        /// Returns at once while the work runs on a thread-pool task. Only after every chunk has
        /// arrived are the collected bytes copied into the local region and marked REGION_VALID, so
        /// a failure leaves the region unchanged. The callback gets (error, percent): null and 100
        /// on success, or the message and the last progress value on failure.
        /// </summary>
        public override void BufferUpdate(int region, int start, int length, int? stepValue, LuaFunction callback = null)
        {
            var done = 0;
            var step = stepValue ?? 0;
            // Starting at -step makes the first chunk report. Trace with length 200, MaxDataLength
            // 64 and step 25: the chunks are 64, 64, 64 and 8, and done becomes 32, 64, 96 and
            // 100. Callbacks fire at 32, 64 and 96, and the final 100 is sent after the loop.
            var prevDone = -step;
            Task.Run(() =>
            {
                try
                {
                    ValidatePort();

                    var arr = new List<byte>();

                    var currentStart = start;
                    var left = length;


                    while (left > 0)
                    {
                        var current = left;

                        // Every chunk but the last takes MaxDataLength; the last takes the
                        // remainder and ends the loop.
                        if (current > MaxDataLength)
                        {
                            current = MaxDataLength;
                            left -= current;
                        }
                        else
                        {
                            left = 0;
                        }

                        var read = ReadPacket(region, currentStart, current);

                        if (read == null)
                            throw new PlatformException(string.Format("r{0}({1}, {2}): timeout", region, start, length));

                        if (read.Length != current)
                            throw new PlatformException(string.Format("r{0}({1}, {2}): read {3}, but wait {4}",
                                region, start, length, read.Length, current));

                        arr.AddRange(read);

                        System.Threading.Thread.Sleep(0);

                        // The address advances by MaxDataLength divided by the region's Bits, not
                        // by the byte count; for example, 64 / 2 moves it by 32.
                        currentStart += MaxDataLength / Regions[region].Bits;

                        // Percentage of the requested length already transferred, rounded to a
                        // whole number.
                        done = TIMEOUT - (int) Math.Round(100.0 * left/length, 0);
                        // если задан шаг обратного вызова - выполняем функцию
                        if (stepValue != null && done < TIMEOUT && done >= prevDone + step)
                        {
                            prevDone += step;
                            if (callback != null)
                                Module.Platform.AddFunction(callback, null, done);
                        }
                    }

                    Regions[region].Write(arr.ToArray(), start, length, FennelinModule.REGION_VALID);

                    if (callback != null)
                        Module.Platform.AddFunction(callback, null, TIMEOUT);
                }
                catch (PlatformException e)
                {
                    Module.Platform.Log(e.Message);
                    if (callback != null)
                        Module.Platform.AddFunction(callback, e.Message, done);
                }
                catch (Exception e)
                {
                    Module.Platform.Log(e);
                    if (callback != null)
                        Module.Platform.AddFunction(callback, e.Message, done);
                }
            });
        }


        /// <summary>
        /// Mirror of BufferUpdate in the other direction. The local region's bytes are sent chunk
        /// by chunk, and once every chunk is acknowledged with the expected count, the range is
        /// marked REGION_VALID without copying any data.
        /// </summary>
        public override void DeviceUpdate(int region, int start, int length, int? stepValue, LuaFunction callback = null)
        {
            var done = 0;
            var step = stepValue ?? 0;
            var prevDone = -step;
            Task.Run(() =>
            {
                try
                {
                    ValidatePort();

                    var currentStart = start;
                    var left = length;

                    while (left > 0)
                    {
                        var current = left;

                        if (current > MaxDataLength)
                        {
                            current = MaxDataLength;
                            left -= current;
                        }
                        else
                        {
                            left = 0;
                        }

                        var written = WritePacket(region, currentStart, current);

                        // A short or zero acknowledgement, including the 0 returned after all
                        // retries, stops the transfer, and the range is not marked valid.
                        if (written != current)
                            throw new PlatformException(string.Format("r{0}({1}, {2}):  write {3}, but wait {4}",
                                region, start, length, written, current));

                        System.Threading.Thread.Sleep(0);

                        currentStart += MaxDataLength / Regions[region].Bits;

                        done = TIMEOUT - (int) Math.Round(100.0 * left/length, 0);
                        // если задан шаг обратного вызова - выполняем функцию
                        if (stepValue != null && done < TIMEOUT && done >= prevDone + step)
                        {
                            prevDone += step;
                            if (callback != null)
                                Module.Platform.AddFunction(callback, null, done);
                        }
                    }

                    Regions[region].SetState(start, length, FennelinModule.REGION_VALID);

                    if (callback != null)
                        Module.Platform.AddFunction(callback, null, TIMEOUT);
                }
                catch (PlatformException e)
                {
                    Module.Platform.Log(e.Message);
                    if (callback != null)
                        Module.Platform.AddFunction(callback, e.Message, done);
                }
                catch (Exception e)
                {
                    Module.Platform.Log(e);
                    if (callback != null)
                        Module.Platform.AddFunction(callback, e.Message, done);
                }
            });
        }

        /// <summary>
        /// Opens the port on first use with the configured name and baud rate, 8 data bits and no
        /// parity. If Open throws, the port object is disposed and the error propagates, so
        /// _serialPort stays null and the next update tries again.
        /// </summary>
        void ValidatePort()
        {
            if (_serialPort == null)
            {
                var port = new SerialPort
                {
                    PortName = Port,
                    BaudRate = BaudRate,
                    DataBits = DEFAULT_DATA_BITS,
                    Parity = Parity.None
                };
                try
                {
                    port.Open();
                }
                catch
                {
                    port.Dispose();
                    throw;
                }
                _serialPort = port;
            }
        }
    }
}
