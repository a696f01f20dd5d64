// Stand-in for a flowmeter device, so that Flowmeter Logger can be run without one.
// Usage: dotnet run --project stubs/FlowmeterDevice -- PORT READINGS_FILE [MAC]
// It listens on 127.0.0.1 at PORT. To each logger that connects it sends, one channel every
// 100 ms, <MAC>..</MAC><NUM>..</NUM><TEMP>..</TEMP><FLOW>..</FLOW> made from the lines
// "NUM FLOW TEMP" of the readings file, which it reads again every cycle, and it prints each
// <ALARM> message that it receives.
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = int.Parse(args[0]);
string readingsFile = args[1];
string mac = (args.Length > 2) ? args[2] : "02-00-00-00-00-01";
TcpListener listener = new TcpListener(IPAddress.Loopback, port);

listener.Start();
Console.WriteLine($"Flowmeter stand-in on 127.0.0.1:{port}, MAC {mac}, readings from {readingsFile}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    client.NoDelay = true;
    Console.WriteLine("Logger connected");
    new Thread(() => Send(client.GetStream())).Start();
    new Thread(() => Receive(client.GetStream())).Start();
}

void Send(NetworkStream stream)
{
    try
    {
        while (true)
        {
            foreach (string line in File.ReadAllLines(readingsFile))
            {
                string[] reading = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (reading.Length == 3)
                    stream.Write(Encoding.ASCII.GetBytes($"<MAC>{mac}</MAC><NUM>{reading[0]}</NUM><TEMP>{reading[2]}</TEMP><FLOW>{reading[1]}</FLOW>"));
                Thread.Sleep(100);
            }
        }
    }
    catch (IOException)
    {
        Console.WriteLine("Logger disconnected");
    }
}

void Receive(NetworkStream stream)
{
    byte[] buffer = new byte[1024];
    int count;

    try
    {
        while ((count = stream.Read(buffer)) > 0)
            Console.WriteLine(Encoding.ASCII.GetString(buffer, 0, count));
    }
    catch (IOException)
    {
    }
}
