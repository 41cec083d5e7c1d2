// STAND-IN for the sync service's side of the named pipe BATRANSPIPE; it syncs nothing. It connects
// to the tray, sends each argument as one UTF-16LE message (";" appended when missing), one write a
// message with a short pause between them, then disconnects.
// Usage: SyncServiceStandIn.exe "SYNC|START|3|Download" "SYNC|STEP|1|Copying" "SYNC|END|Done"
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace SyncServiceStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "BATRANSPIPE", PipeDirection.Out))
            {
                pipe.Connect(10000);
                foreach (string arg in args)
                {
                    string message = arg.EndsWith(";") ? arg : arg + ";";
                    byte[] bytes = Encoding.Unicode.GetBytes(message);
                    pipe.Write(bytes, 0, bytes.Length);
                    pipe.Flush();
                    Console.WriteLine("sent {0}", message);
                    Thread.Sleep(500);
                }
            }
        }
    }
}
