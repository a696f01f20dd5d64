/*
 * Test helpers that reach the main window's private members by reflection and play a flowmeter
 * over loopback TCP. LoggerOnFakeFlowmeter starts a listener, shows the form, accepts its
 * connection and waits for its first device to connect. Send and OpenSession also poll through
 * WaitFor so the form's handlers run on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Every test drives controls on the one X display: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlowmeterLogger.Tests
{
    static class Reach
    {
        /// <summary>
        /// Lets Get, Set and Call find private and static members as well as public instance ones.
        /// </summary>
        private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, ANY).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, ANY).SetValue(target, value);
        }

        public static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, ANY).Invoke(target, args);
        }

        // Runs an event handler as its timer or control would.
        public static void Fire(object target, string handler)
        {
            Call(target, handler, null, EventArgs.Empty);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Tries the condition up to 250 times, 20 ms apart, for about five seconds, pumping
            // the message loop each time so the form's handlers run; the Assert fails the test if
            // it never held.
            for (int i = 0; i < 250 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }
    }

    /// <summary>
    /// The main window, shown, and its flowmeter, played by a listener on the port of App.config.
    /// </summary>
    sealed class LoggerOnFakeFlowmeter : IDisposable
    {
        public const string MAC = "00-1A-2B-3C-4D-5E";
        public LayoutFrm Frm = new LayoutFrm();
        private TcpListener listener = new TcpListener(IPAddress.Loopback, 50517);
        private Socket meter;

        public LoggerOnFakeFlowmeter()
        {
            listener.Start();
            Frm.Show();
            // Blocks until the shown form connects, so the listener must start before Show.
            meter = listener.AcceptSocket();
            // A stalled Receive then fails after five seconds instead of hanging.
            meter.ReceiveTimeout = 5000;
            Reach.WaitFor(() => Device.socket.Connected);
        }

        public DeviceData Device { get { return Reach.Get<List<DeviceData>>(Frm, "devices")[0]; } }

        public void Send(int num, string flow, string temp)
        {
            meter.Send(Encoding.ASCII.GetBytes("<MAC>" + MAC + "</MAC><NUM>" + num + "</NUM><TEMP>" + temp + "</TEMP><FLOW>" + flow + "</FLOW>"));
            // Waits until the form has stored this temp in cur_temp at index num, so temp must
            // parse as a float.
            Reach.WaitFor(() => Device.cur_temp[num] == float.Parse(temp));
        }

        public string Receive()
        {
            byte[] buffer = new byte[64];
            // Returns only what one receive delivers, at most 64 bytes.
            return Encoding.ASCII.GetString(buffer, 0, meter.Receive(buffer));
        }

        public SessionControl OpenSession()
        {
            Reach.WaitFor(() => Frm.lvDevices.Items.Count == 1);
            Frm.lvDevices.Items[0].Selected = true;
            Reach.Fire(Frm, "btnOpenSession_Click");
            // The new session is taken to be the first tab's first control.
            return (SessionControl)Reach.Get<TabControl>(Frm, "tabSessions").TabPages[0].Controls[0];
        }

        public void Dispose()
        {
            Device.socket.Close();
            meter.Close();
            listener.Stop();
            Frm.Dispose();
        }
    }
}
