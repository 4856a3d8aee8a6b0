using System;
using System.IO;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.Host
{
    /// <summary>
    /// dotnet run --project host -- &lt;api-name&gt; [request.json]: runs one API call and prints its
    /// result as JSON; a ResultException prints its message and exits 1.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: CALDATIX.Host <api-name> [request.json]");
                return 2;
            }
            string request = args.Length > 1 ? File.ReadAllText(args[1]) : "{}";
            try
            {
                Console.WriteLine(JsonHelper.ModelToJson(ApiGateway.Invoke(args[0], request)));
                return 0;
            }
            catch (ResultException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            catch (Exception e)
            {
                // What the stand-in or the database refused: the gateway reports it as a failed call.
                Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }
    }
}
