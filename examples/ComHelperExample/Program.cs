using System;
using System.Text;
using System.Threading;

/// <summary>
/// Opens the serial port named on the command line with ComHelper (9600 8N1, no flow control),
/// sends one line, prints what the other end sends back within two seconds, closes.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        var com = new ComPortNative.ComHelper();
        com.OnProcessData += (length, data) => Console.Write(Encoding.ASCII.GetString(data));
        com.InitConnection(args[0], 9600, 8, 0, 0, 0);
        if (com.GetCommUsbHidStatus() != 1)
        {
            Console.WriteLine("Open failed: " + com.GetLastError());
            return 1;
        }
        com.WriteMessage(Encoding.ASCII.GetBytes("Hello from ComHelper\n"));
        Thread.Sleep(2000);
        com.CloseConnection();
        Console.WriteLine("Closed, status " + com.GetCommUsbHidStatus());
        return 0;
    }
}
