/*
 * Calls the method named by the first argument on the object served over IPC for this session and
 * prints its result. The remaining arguments must match the method's parameters in number and are
 * converted by parameter type. Exit code 0 means the call returned, 1 means any failure, and 2
 * means no arguments were given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using pelriNex;

namespace TakeoffClient
{
    /// <summary>
    /// The takeoff program's side of the IPC: calls one method of the running program's
    /// IRalritraTakeoffIPCInterface and prints what comes back. Lists are given as comma-separated
    /// ids, SetActiveProjectSettings takes a JSON ProjectSetting.
    /// Example: TakeoffClient.exe IsProjectExisting 1
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: TakeoffClient <method> [arguments...]");
                return 2;
            }
            try
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                // The port name carries this process's session id.
                var url = $"ipc://WelmeTecPort:{Process.GetCurrentProcess().SessionId}/WelmeTec.rem";
                var bridge = (IRalritraTakeoffIPCInterface)Activator.GetObject(typeof(IRalritraTakeoffIPCInterface), url);
                var method = typeof(IRalritraTakeoffIPCInterface).GetMethod(args[0]) ?? throw new ArgumentException("Unknown method " + args[0]);
                var parameters = method.GetParameters();
                if (parameters.Length != args.Length - 1)
                {
                    throw new ArgumentException($"{method.Name} takes {parameters.Length} argument(s)");
                }
                // Short parameters are parsed and strings are passed as given. Any other type gets
                // a List<string>, so "1,,2" gives ["1", "2"].
                var values = parameters.Select((p, i) => p.ParameterType == typeof(short) ? short.Parse(args[i + 1])
                    : p.ParameterType == typeof(string) ? (object)args[i + 1]
                    : args[i + 1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()).ToArray();
                // A void method gives null, which is printed as "done".
                Console.WriteLine(method.Invoke(bridge, values) ?? "done");
                return 0;
            }
            catch (Exception ex)
            {
                // Invoke wraps the called method's exception, so the inner message is shown.
                Console.WriteLine("Error: " + (ex.InnerException ?? ex).Message);
                return 1;
            }
        }
    }
}
