/*
 * Extends Socket with a simple length-prefixed wire format and with moving a native socket handle
 * from one Socket object to another. The Send overloads write an Int32 or bool as raw BitConverter
 * bytes in machine byte order, and a string as an Int32 byte count followed by its encoded bytes.
 * The matching Receive methods read exactly that many bytes through ReceiveBytes, which checks the
 * connection and waits in 100 ms steps. Detach and Attach use ReflectionExtensions to rewrite
 * handle fields inside the Socket's SafeHandle objects, and Demo chains them, passing the pointer
 * returned by Detach into Attach.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ReflectionExtensions = ZalviRo.Core.Reflection.Extensions;

namespace ZalviRo.Net.Sockets
{
    /// <summary>
    /// Calls Winsock's closesocket directly; SetLastError lets callers read the failure code
    /// through Marshal.GetLastWin32Error.
    /// </summary>
    public static class NativeMethods {
        [DllImport("ws2_32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int closesocket(IntPtr s);
    }

    public static class Extensions
    {
        /// <summary>
        /// Poll's timeout is in microseconds, so 1000 waits 1 ms. Only a socket that is readable
        /// yet has zero bytes available reports false, which is how a peer close shows up; an idle
        /// open socket reports true.
        /// </summary>
        public static bool IsConnected(this Socket socket)
        {
            bool part1 = socket.Poll(1000, SelectMode.SelectRead);
            bool part2 = (socket.Available == 0);
            if (part1 && part2)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Keep trying to Receive bytes until len bytes are returned or delayInMs elapses
        /// </summary>
        /// <returns>len always returned</returns>
        public static int ReceiveBytes(this Socket socket, byte[] bytes, int len, int delayInMS) {
            // orgDelayInMs keeps the original budget while delayInMS counts down. retVal is the
            // total requested, so retVal - len is the write offset: with len 4, a first Receive of
            // 3 bytes leaves len 1 and the next read writes at offset 3.
            int orgDelayInMs = delayInMS;
            int sleepInterval = 100; // ms
            int retVal = len;
            while (len > 0) {
                // To determine the status of the Socket, you can call the Poll method.
                if (!IsConnected(socket)) {
                    // 10054 is Winsock's connection-reset code, raised as soon as IsConnected
                    // reports the peer gone.
                    throw new SocketException(10054);
                }

                // With a positive budget and nothing queued, the loop sleeps in 100 ms steps
                // instead of blocking; with delayInMS 0 it goes straight to Receive, which blocks
                // until data arrives.
                if (delayInMS > 0 && socket.Available <= 0) {
                    Thread.Sleep(sleepInterval);
                    delayInMS -= sleepInterval;
                } else {
                    int received = socket.Receive(bytes, retVal - len, len, SocketFlags.None);

                    len -= received;
                }

                // A timeout needs all three conditions: a delay was requested, bytes are still
                // missing and the budget is used up. With 250 ms and no data, three sleeps bring
                // delayInMS to -50 and this throws.
                if (orgDelayInMs > 0 && len > 0 && delayInMS <= 0) {
                    throw new TimeoutException($"Delay of {orgDelayInMs}ms expired in Socket.ReceiveBytes()");
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sends 4 bytes with no length prefix; ReceiveInt32 on the other side reads them back.
        /// </summary>
        public static void Send(this Socket socket, int n) {
            byte[] bytes = BitConverter.GetBytes(n);
            socket.Send(bytes);
        }

        public static int ReceiveInt32(this Socket socket, int delayInMS = 0) {
            // Get exactly n bytes from socket (or generate an exception)

            byte[] bytes = new byte[sizeof(Int32)];
            ReceiveBytes(socket, bytes, bytes.Length, delayInMS);

            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// BitConverter encodes a bool as one byte, matching sizeof(bool) in ReceiveBoolean.
        /// </summary>
        public static void Send(this Socket socket, bool b) {
            byte[] bytes = BitConverter.GetBytes(b);
            socket.Send(bytes);
        }

        public static bool ReceiveBoolean(this Socket socket, int delayInMS = 0) {
            // Get exactly n bytes from socket (or generate an exception)

            byte[] bytes = new byte[sizeof(bool)];
            ReceiveBytes(socket, bytes, bytes.Length, delayInMS);
            
            return BitConverter.ToBoolean(bytes, 0);
        }

        /// <summary>
        /// A string goes out as its byte count via Send(int), then the encoded bytes; an empty
        /// string sends only the 0 count.
        /// </summary>
        public static void Send(this Socket socket, string s, Encoding encoding = null) {
            if (encoding == null) encoding = Encoding.UTF8;
            byte[] bytes = encoding.GetBytes(s);
            int len = bytes.Length;

            socket.Send(len);
            socket.Send(bytes);
        }

        public static string ReceiveString(this Socket socket, int delayInMS = 0, Encoding encoding = null, int maxLengthInBytes = 0) {
            // Get exactly n bytes from socket (or generate an exception)

            if (encoding == null) encoding = Encoding.UTF8;

            // The prefix and the body are read by separate calls, so each gets the full delayInMS
            // budget.
            int len = ReceiveInt32(socket, delayInMS);

            if (len < 0) throw new Exception($"Invalid string length received: {len}");
            // A maxLengthInBytes of 0 means no cap; a positive cap keeps a received prefix from
            // sizing a large buffer.
            if (maxLengthInBytes > 0 && len > maxLengthInBytes) throw new Exception($"string length was too long: {len}; the maximum length allowed was {maxLengthInBytes} (bytes)");

            // For len 0 the array is empty, the ReceiveBytes loop is skipped and an empty string
            // results.
            byte[] bytes = new byte[len];
            ReceiveBytes(socket, bytes, len, delayInMS);
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// Finds the outer and inner SafeHandle by field and property name, returns the raw
        /// descriptor, and marks both handles invalid so that disposing this Socket leaves the
        /// native socket open. The caller then owns the returned descriptor.
        /// </summary>
        public static IntPtr Detach(this Socket socket) {
            object socketHandle = ReflectionExtensions.GetFieldValue(typeof(Socket), socket, "m_Handle", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            SafeHandle outerHandle = (SafeHandle)ReflectionExtensions.GetPropertyValue(typeof(Socket), socket, "SafeHandle", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            // get the inner handle separately.
            var _innerSocket = ReflectionExtensions.GetFieldValue(socketHandle.GetType(), socketHandle, "m_InnerSocket", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            SafeHandle innerHandle = (SafeHandle)_innerSocket;

            // The pointer must be read before the fields below are set to -1.
            IntPtr socketPtr = innerHandle.DangerousGetHandle(); // save the old handle/descriptor

            outerHandle.SetHandleAsInvalid(); // stop outer from closing it
            innerHandle.SetHandleAsInvalid(); // stop inner from closing it

            // hack: set the handles to -1
            ReflectionExtensions.SetFieldValue(outerHandle.GetType(), outerHandle, "handle", new IntPtr(-1), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            ReflectionExtensions.SetFieldValue(innerHandle.GetType(), innerHandle, "handle", new IntPtr(-1), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            return socketPtr;
        }

        /// <summary>
        /// Closes the socket's current native handle, then writes the given descriptor into both
        /// SafeHandle fields, so this Socket takes over a handle obtained from Detach.
        /// </summary>
        public static void Attach(this Socket socket, IntPtr handle) {
            object socketHandle = ReflectionExtensions.GetFieldValue(typeof(Socket), socket, "m_Handle", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            SafeHandle safeHandle = (SafeHandle)ReflectionExtensions.GetPropertyValue(typeof(Socket), socket, "SafeHandle", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            // The close must come before the fields are overwritten, while socket.Handle still
            // returns the old descriptor.
            NativeMethods.closesocket(socket.Handle); // close the socket's own handle before replacing it

            // get the inner handle separately.
            var _innerSocket = ReflectionExtensions.GetFieldValue(socketHandle.GetType(), socketHandle, "m_InnerSocket", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            SafeHandle innerSafeHandle = (SafeHandle)_innerSocket;

            ReflectionExtensions.SetFieldValue(safeHandle.GetType(), safeHandle, "handle", handle, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            ReflectionExtensions.SetFieldValue(innerSafeHandle.GetType(), innerSafeHandle, "handle", handle, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Each of max iterations connects to port 80 on loopback and moves the handle from s1 to
        /// s2. Only the last iteration sends a request and passes the reply to showData, so a
        /// listener on localhost:80 must be running.
        /// </summary>
        public static void Demo(Action<string> showData, int max = 100) {
            // Demo: move the handle of a connected socket to a new socket

            // sockets are identified by their handles, so we have to swap their handles

            for (int i = 0, n = max; i < n; i++) {
                var s1 = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s1.Connect("127.0.0.1", 80); //127.0.0.1 at that point is your localhost
                var s1h = s1.Handle;

                IntPtr handle = s1.Detach();

                var s3h = s1.Handle;

                var s2 = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s2.Attach(handle);
                var s2h = s2.Handle;
                

                if (i == n-1) {// on last iteration
                    var message = Encoding.ASCII.GetBytes("GET /\n\n");
                    s2.Send(message); //Guranteed to work at that point :) 

                    var data = new byte[10000]; // a bit oversized buffer
                    // Reads at most 9999 bytes into the 10000-byte buffer.
                    s2.Receive(data, 9999, SocketFlags.Partial); // and a bit oversized buffer length
                
                    string s = Encoding.ASCII.GetString(data);
                    showData(s);
                }
            }
        }
    }
}
