/*
 * Holds one device's connection and readings, and keeps about three days of per-second history for
 * eight flow channels and eight temperature channels. Socket callbacks parse each tag-delimited
 * text message into cur_flow and cur_temp by channel number and set isConnected: OnConnect arms
 * the first receive, and OnRecieve then re-arms itself. A timer started by startHistoryTmr copies
 * the current values into circular arrays indexed by datPtr, but only if isConnected was set since
 * the previous tick, and it clears the flag each time. sendAlarmMsg writes an alarm message on the
 * same socket. Every callback catches its own exceptions and drops them without reporting.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;


namespace FlowmeterLogger
{
    class DeviceData
    {
        //THIS SHOULD PROVIDE AROUND 3 DAYS OF HISTORY AT A 1000ms FREQ.
        private const uint  HIS_ARR_SIZE = 3 * 24 * 60 * 60; 

        //Static data structs for each device on LAN or serial port.
        public string name;
        public string ip_addr = null;
        /// <summary>
        /// Overwritten by tcpParser with the MAC text of each parsed message.
        /// </summary>
        public string mac_addr = null;
        public int unit_index;
        /// <summary>
        /// Next ring slot to write, shared by all sixteen history arrays and Stamp; it runs from 0
        /// to HIS_ARR_SIZE - 1 and then wraps.
        /// </summary>
        public long datPtr = 0;
        /// <summary>
        /// Not created here; OnConnect expects it to hold the socket whose connect was begun, and
        /// the receive and send callbacks reassign it from their async state.
        /// </summary>
        public Socket socket = null;
        /// <summary>
        /// One BeginReceive fills at most 1024 bytes, so a longer message arrives over several
        /// receives, and each piece is parsed on its own.
        /// </summary>
        public byte[] Rbytes = new byte[1024];
        public byte[] Sbytes = new byte[1024];
        public string Rmessage = null;
        public bool his_collecting = false;
        public bool new_data = false;
        public long ptsCollecedDurHisLog = 0;
        /// <summary>
        /// Timer interval in milliseconds, applied after each saved sample. At other values the
        /// arrays no longer span three days; for example, 2000 ms gives six days.
        /// </summary>
        public int collection_freq = 1000;
        /// <summary>
        /// Set by each handled receive and cleared by each history tick, so it means data arrived
        /// since the last tick.
        /// </summary>
        public bool isConnected = false;
        /// <summary>
        /// Counts consecutive offline ticks, capped at 2; a connected tick resets it to 0.
        /// </summary>
        public int offLineTime = 0;
        /// <summary>
        /// Latest reading per channel 0–7, indexed by the message's NUM value; zeroed on each
        /// offline tick.
        /// </summary>
        public float[] cur_flow = new float[8];
        public float[] cur_temp = new float[8];
        /// <summary>
        /// Flow0..Flow7 and Temp0..Temp7 are ring buffers of 259200 samples, written at datPtr in
        /// step with Stamp.
        /// </summary>
        public float[] Flow0 = new float[HIS_ARR_SIZE];
        public float[] Temp0 = new float[HIS_ARR_SIZE];
        public float[] Flow1 = new float[HIS_ARR_SIZE];
        public float[] Temp1 = new float[HIS_ARR_SIZE];
        public float[] Flow2 = new float[HIS_ARR_SIZE];
        public float[] Temp2 = new float[HIS_ARR_SIZE];
        public float[] Flow3 = new float[HIS_ARR_SIZE];
        public float[] Temp3 = new float[HIS_ARR_SIZE];
        public float[] Flow4 = new float[HIS_ARR_SIZE];
        public float[] Temp4 = new float[HIS_ARR_SIZE];
        public float[] Flow5 = new float[HIS_ARR_SIZE];
        public float[] Temp5 = new float[HIS_ARR_SIZE];
        public float[] Flow6 = new float[HIS_ARR_SIZE];
        public float[] Temp6 = new float[HIS_ARR_SIZE];
        public float[] Flow7 = new float[HIS_ARR_SIZE];
        public float[] Temp7 = new float[HIS_ARR_SIZE];
        public DateTime[] Stamp = new DateTime[HIS_ARR_SIZE];
        /// <summary>
        /// Becomes true when datPtr first wraps; from then on, the slot at datPtr holds the oldest
        /// sample.
        /// </summary>
        public bool hisArrsFull = false;
        public long hisStartPtr = 0;
        public DateTime hisEndStamp;
        public bool alm_state = false;
        public bool last_alm_state = false;
        

        /// <summary>
        /// Each call creates and starts a separate timer. Its first tick comes after 1000 ms; after
        /// each saved sample the interval becomes collection_freq.
        /// </summary>
        public void startHistoryTmr() {

            System.Timers.Timer logTimer = new System.Timers.Timer();
            logTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            logTimer.Interval = 1000; // milliseconds
            logTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread, at the same time as the socket callbacks that fill
        /// cur_flow and cur_temp.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            try
            {

                if (!isConnected)
                {
                    Array.Clear(cur_flow, 0, cur_flow.Length);
                    Array.Clear(cur_temp, 0, cur_temp.Length);

                    if (offLineTime < 2)
                        offLineTime++;

                    return; //don't save data when we are not connected
                }
                else //we are now connected
                {
                    // Consuming the flag means the next tick saves only if another message arrives
                    // within the interval.
                    isConnected = false; //we need a new set of messages to qual for connectionstate
                    offLineTime = 0;
                }

                Flow0[datPtr] = cur_flow[0];
                Temp0[datPtr] = cur_temp[0];

                Flow1[datPtr] = cur_flow[1];
                Temp1[datPtr] = cur_temp[1];

                Flow2[datPtr] = cur_flow[2];
                Temp2[datPtr] = cur_temp[2];

                Flow3[datPtr] = cur_flow[3];
                Temp3[datPtr] = cur_temp[3];

                Flow4[datPtr] = cur_flow[4];
                Temp4[datPtr] = cur_temp[4];

                Flow5[datPtr] = cur_flow[5];
                Temp5[datPtr] = cur_temp[5];

                Flow6[datPtr] = cur_flow[6];
                Temp6[datPtr] = cur_temp[6];

                Flow7[datPtr] = cur_flow[7];
                Temp7[datPtr] = cur_temp[7];

                Stamp[datPtr] = DateTime.Now;

                // Before the first wrap, the end stamp simply tracks the newest sample.
                if (hisArrsFull == false)
                    hisEndStamp = Stamp[datPtr];

                ((System.Timers.Timer)source).Interval = collection_freq;

                // Example: after writing slot 259199, datPtr becomes 259200, wraps to 0, and the
                // buffers are marked full.
                if ((++datPtr) >= Stamp.Length)
                {
                    datPtr = 0;
                    hisArrsFull = true;
                }

                if (hisArrsFull == true)
                {
                    // Once the buffers are full, datPtr is the next slot to be overwritten, so
                    // Stamp[datPtr] is the oldest sample and hisEndStamp falls three days after
                    // it.
                    hisStartPtr = datPtr + 1;
                    if (hisStartPtr >= Stamp.Length) { hisStartPtr = 0; }
                    hisEndStamp = Stamp[datPtr].AddDays(3);
                }

                // Counts saved samples while his_collecting is set; any tick with it cleared
                // resets the count.
                if (his_collecting == true)
                    ptsCollecedDurHisLog++;
                else
                    ptsCollecedDurHisLog = 0;

                new_data = true;
            }
            catch (Exception)
            {
              
            }
        }

        /// <summary>
        /// Fills every slot with fixed per-channel values and with stamps one second apart,
        /// starting three days ago. It then marks the buffers full with datPtr at 0, so Stamp[0] is
        /// the oldest sample and hisEndStamp lands near the current time.
        /// </summary>
        public void populateFakeHistory()
        {

            DateTime startTime = DateTime.Now.AddDays(-3);

            for (long iter = 0; iter < HIS_ARR_SIZE; iter++)
            {
                Flow0[iter] = (float)103.5603;
                Flow1[iter] = (float)39.4876;
                Flow2[iter] = (float)10.1326;
                Flow3[iter] = (float)179.0450;
                Flow4[iter] = (float)183.1556;
                Flow5[iter] = (float)103.5602;
                Flow6[iter] = (float)4.0010;
                Flow7[iter] = (float)61.7774;

                Temp0[iter] = (float)12.5620;
                Temp1[iter] = (float)13.8560;
                Temp2[iter] = (float)31.5106;
                Temp3[iter] = (float)72.6631;
                Temp4[iter] = (float)19.1562;
                Temp5[iter] = (float)88.0426;
                Temp6[iter] = (float)7.0006;
                Temp7[iter] = (float)33.1000;

                Stamp[iter] = startTime.AddSeconds(iter);
            }


            datPtr = 0;
            hisArrsFull = true;
            hisStartPtr = datPtr + 1;
            if (hisStartPtr > Stamp.Length) { hisStartPtr = 0; }
            hisEndStamp = Stamp[datPtr].AddDays(3);

        }


        /// <summary>
        /// Completes the connect, then arms the first receive with the socket as state. If the
        /// connect failed, EndConnect throws and no receive is started.
        /// </summary>
        public void OnConnect(IAsyncResult ar)
        {
            try
            {
                 socket.EndConnect(ar);
                socket.BeginReceive(Rbytes, 0, Rbytes.Length, SocketFlags.None, new AsyncCallback(OnRecieve), socket);
            }
            catch (Exception)
            {
            }
        }

        public void OnRecieve(IAsyncResult ar)
        {
            try
            {
                socket = (Socket)ar.AsyncState;
                // A 0-byte receive means the device closed the connection: nothing more will
                // arrive, so no receive is re-armed and the next history tick counts as offline.
                if (socket.EndReceive(ar) == 0)
                    return;
                // The whole 1024-byte buffer is decoded. Because it is cleared after every parse,
                // the bytes past the received data are zeros, and the cut at the first NUL leaves
                // only the new text.
                Rmessage = System.Text.Encoding.ASCII.GetString(Rbytes);

                if (Rmessage.Contains("\0"))
                    Rmessage = Rmessage.Substring(0, Rmessage.IndexOf("\0"));

                tcpParser(Rmessage);
                Rmessage = null;
                Array.Clear(Rbytes, 0, Rbytes.Length);
                socket.BeginReceive(Rbytes, 0, Rbytes.Length, SocketFlags.None, new AsyncCallback(OnRecieve), socket);
                // Set only after a message was handled and the next receive was armed; an
                // exception earlier leaves the flag unchanged.
                isConnected = true;
            }
            catch (Exception)
            {
            }
        }


        public void tcpParser(string msg)
        {

            try
            {
                // Only the closing tags are checked. Each value is the text between the first
                // opening tag and the first closing tag of its kind; for example, NUM 3, TEMP 21.5
                // and FLOW 10.2 store 10.2 and 21.5 in slot 3.
                if ((msg.Contains("</MAC>") == true) &&
                    (msg.Contains("</NUM>") == true) &&
                    (msg.Contains("</TEMP>") == true) &&
                    (msg.Contains("</FLOW>") == true))
                {
                    string mac;
                    string portNum;
                    string temp;
                    string flow;

                    mac = msg.Substring(msg.IndexOf("<MAC>") + "<MAC>".Length, ((msg.IndexOf("</MAC>")) - (msg.IndexOf("<MAC>") + "<MAC>".Length)));
                    portNum = msg.Substring(msg.IndexOf("<NUM>") + "<NUM>".Length, ((msg.IndexOf("</NUM>")) - (msg.IndexOf("<NUM>") + "<NUM>".Length)));
                    temp = msg.Substring(msg.IndexOf("<TEMP>") + "<TEMP>".Length, ((msg.IndexOf("</TEMP>")) - (msg.IndexOf("<TEMP>") + "<TEMP>".Length)));
                    flow = msg.Substring(msg.IndexOf("<FLOW>") + "<FLOW>".Length, ((msg.IndexOf("</FLOW>")) - (msg.IndexOf("<FLOW>") + "<FLOW>".Length)));

                    // Invariant culture makes '.' the decimal separator whatever the PC's locale.
                    // A bad number throws, and the whole message is dropped.
                    float theFlow = float.Parse(flow, System.Globalization.CultureInfo.InvariantCulture);
                    float theTemp = float.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);


                    int iPort = Int32.Parse(portNum);

                    // A NUM outside 0–7 throws here, before any current value or the MAC changes.
                    cur_flow[iPort] = theFlow;
                    cur_temp[iPort] = theTemp;
                    mac_addr = mac;
                }
            }
            catch (Exception)
            {
            }
        }


        private void OnSend(IAsyncResult ar)
        {
            try
            {
                socket = (Socket)ar.AsyncState;
                socket.EndSend(ar);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the alarm state as ASCII without waiting; OnSend completes the send. If socket is
        /// still null, the call throws and the exception is dropped silently.
        /// </summary>
        public void sendAlarmMsg(bool isSet)
        {

            try
            {
                string alarmMsg;

                if (isSet)
                    alarmMsg = "<ALARM>1</ALARM>";
                else
                    alarmMsg = "<ALARM>0</ALARM>"; 

                Array.Clear(Sbytes, 0, Sbytes.Length);
                // GetBytes returns a new array sized to the message, so Sbytes stops being the
                // 1024-byte buffer and the Clear above affects only the old array.
                Sbytes = System.Text.Encoding.ASCII.GetBytes(alarmMsg);

                socket.BeginSend(Sbytes, 0, Sbytes.Length, SocketFlags.None, new AsyncCallback(OnSend), socket);
            }
            catch (Exception)
            {
            }
        }

    }

}
