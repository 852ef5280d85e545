// Example host: does with AppServerGateway what the Delphi MIDAS client does with the COM class.
// Usage: Client HOST PORT USER PASSWORD PROVIDER
using System;
using AppServerBridge;

namespace Client
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            AppServerGateway gateway = new AppServerGateway();
            gateway.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // A return of 1 means a refused login, with the server's reason in error; the program
            // prints it and exits with 1.
            if (gateway.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }

            Console.WriteLine("Providers: " + gateway.AS_GetProviderNames());

            int recsOut;
            // DBNull.Value means no parameters; the tests show it reaching the server as an empty
            // array.
            object parameters = DBNull.Value;
            object ownerData = null;
            // Asks provider args[4] for one record, with options 0 and no command text; parameters
            // and ownerData may come back changed.
            object records = gateway.AS_GetRecords(args[4], 1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("Records: " + records);
            Console.WriteLine("Count: " + recsOut);

            Console.WriteLine("Server date: " + gateway.BuscarFechaServidor());

            gateway.Dispose();
            return 0;
        }
    }
}
