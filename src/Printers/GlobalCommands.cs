/*
 * Maps eleven command ids to command objects that share one connection module. Execute on a
 * command hands out a fresh executor; the caller chains SetParameter, callbacks, retry count and
 * timeout on it, and Start builds the command through ParameterizedCommandBuilder and sends it on
 * a thread-pool task. Build converts the boxed parameters to the types each builder method takes,
 * so the same name can be set as an int, a decimal or a string. Results and failures come back
 * through the callbacks, not to the caller of Start.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// The commands that ParameterizedCommandBuilder builds from plain values, by name.
    /// </summary>
    internal class GlobalCommands : ICommands
    {
        /// <summary>
        /// The constructor assigns by id, so a repeated id here would leave one entry in Commands,
        /// not two.
        /// </summary>
        private static readonly string[] Ids =
        {
            CommandConstant.COMMAND_MP, CommandConstant.COMMAND_PD, CommandConstant.COMMAND_DE, CommandConstant.COMMAND_DC,
            CommandConstant.COMMAND_SZ, CommandConstant.COMMAND_ST, CommandConstant.COMMAND_PA, CommandConstant.COMMAND_PT,
            CommandConstant.COMMAND_PS, CommandConstant.COMMAND_PI, CommandConstant.COMMAND_DO
        };

        public GlobalCommands(LanrotorAbstractConnectionModule module)
        {
            var commands = new Dictionary<string, ICommand>();
            foreach (string id in Ids)
            {
                commands[id] = new GlobalCommand(id, module);
            }
            Commands = commands;
        }

        public IReadOnlyDictionary<string, ICommand> Commands { get; }
    }

    internal class GlobalCommand : ICommand
    {
        private readonly LanrotorAbstractConnectionModule module;

        public GlobalCommand(string id, LanrotorAbstractConnectionModule module)
        {
            Id = id;
            this.module = module;
        }

        public string Id { get; }

        /// <summary>
        /// A new executor for each call keeps the parameters and callbacks of separate runs apart.
        /// </summary>
        public ICommandExecutor Execute()
        {
            return new GlobalCommandExecutor(this, module);
        }
    }

    /// <summary>
    /// Collects the parameters of one run of a command, then builds and sends it off the caller's
    /// thread.
    /// </summary>
    internal class GlobalCommandExecutor : ICommandExecutor
    {
        private readonly GlobalCommand command;
        private readonly LanrotorAbstractConnectionModule module;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private CommandResultCallback callback;
        private CommandErrorCallback errorCallback;
        /// <summary>
        /// Number of extra sends after the first: 0 gives one attempt, 2 gives up to three.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// -1 ms converts to an infinite TimeSpan, so by default each attempt waits until the send
        /// finishes; other negative values make Wait throw ArgumentOutOfRangeException, which
        /// reaches the error callback.
        /// </summary>
        private long timeoutMs = -1;

        public GlobalCommandExecutor(GlobalCommand command, LanrotorAbstractConnectionModule module)
        {
            this.command = command;
            this.module = module;
        }

        public ICommandExecutor SetParameter(string name, bool value) => Put(name, value);

        public ICommandExecutor SetParameter(string name, int value) => Put(name, value);

        public ICommandExecutor SetParameter(string name, decimal value) => Put(name, value);

        public ICommandExecutor SetParameter(string name, string value) => Put(name, value);

        private ICommandExecutor Put(string name, object value)
        {
            parameters[name] = value;
            return this;
        }

        public ICommandExecutor SetCallback(CommandResultCallback callback)
        {
            this.callback = callback;
            return this;
        }

        public ICommandExecutor SetErrorCallback(CommandErrorCallback callback)
        {
            errorCallback = callback;
            return this;
        }

        public ICommandExecutor SetRetryCount(int count)
        {
            retryCount = count;
            return this;
        }

        public ICommandExecutor SetTimeout(long timeoutMs)
        {
            this.timeoutMs = timeoutMs;
            return this;
        }

        /// <summary>
        /// Sends the command, and again up to the retry count while no reply comes within the
        /// timeout; the reply goes to the callback, a failure to the error callback.
        /// </summary>
        public void Start()
        {
            // Start returns at once; the callback and the error callback run on a thread-pool
            // thread, not on the caller's.
            Task.Run(() =>
            {
                try
                {
                    ParameterizedCommand parameterizedCommand = Build();
                    // Null here means the id has no case in Build; a missing parameter throws from
                    // Get before this check is reached.
                    if (parameterizedCommand == null)
                    {
                        throw new LanrotorException("Invalid parameter for command " + command.Id);
                    }
                    LanroTorResponse response = null;
                    // Stops at the first non-null reply. With retryCount 2 and timeoutMs 500 there
                    // are at most three sends, so the timeout error arrives after about 1.5 s. A
                    // send left behind by a timed-out wait is not cancelled, and its result is
                    // dropped.
                    for (int i = 0; i <= retryCount && response == null; i++)
                    {
                        Task<LanroTorResponse> send = Task.Run(() => parameterizedCommand.execute(module));
                        try
                        {
                            // A send that fails with TimeoutException is swallowed and counts as
                            // no reply, as does a null result; any other failure leaves the loop
                            // and reaches the error callback unwrapped.
                            response = send.Wait(TimeSpan.FromMilliseconds(timeoutMs)) ? send.Result : null;
                        }
                        catch (AggregateException e) when (e.InnerException is TimeoutException)
                        {
                        }
                    }
                    if (response == null)
                    {
                        throw new LanrotorException(LanrotorException.COMMAND_TIMEOUT);
                    }
                    callback?.Invoke(command, response);
                }
                catch (AggregateException e)
                {
                    errorCallback?.Invoke(command, e.InnerException);
                }
                catch (Exception e)
                {
                    errorCallback?.Invoke(command, e);
                }
            });
        }

        /// <summary>
        /// Enum parameters may be a member name or its number: "Grid" and 1 both give
        /// TestGraphEnum.Grid, because the value is turned into a string before it is parsed.
        /// </summary>
        private ParameterizedCommand Build()
        {
            switch (command.Id)
            {
                case CommandConstant.COMMAND_MP:
                    return ParameterizedCommandBuilder.MPCommandBuilder(Int("length"));
                case CommandConstant.COMMAND_PD:
                    return ParameterizedCommandBuilder.PDCommandBuilder(Enum<TestGraphEnum>("testGraphEnum"));
                case CommandConstant.COMMAND_DE:
                    return ParameterizedCommandBuilder.DECommandBuilder(Enum<LanguageEnum>("languageEnum"));
                case CommandConstant.COMMAND_DC:
                    return ParameterizedCommandBuilder.DCCommandBuilder(Convert.ToDouble(Get("length")), Int("time"));
                case CommandConstant.COMMAND_SZ:
                    return ParameterizedCommandBuilder.SZCommandBuilder(Convert.ToDouble(Get("length")));
                case CommandConstant.COMMAND_ST:
                    return ParameterizedCommandBuilder.STCommandBuilder(Int("time"));
                case CommandConstant.COMMAND_PA:
                    return ParameterizedCommandBuilder.PACommandBuilder(Convert.ToString(Get("index")));
                case CommandConstant.COMMAND_PT:
                    return ParameterizedCommandBuilder.PTCommandBuilder(Convert.ToString(Get("index")));
                case CommandConstant.COMMAND_PS:
                    // Convert.ToByte throws OverflowException outside 0 to 255, for example for
                    // 300, and that exception goes to the error callback.
                    return ParameterizedCommandBuilder.PSCommandBuilder(Convert.ToByte(Get("index")));
                case CommandConstant.COMMAND_PI:
                    // materialInfoEnum may be left out, and then it defaults to the first member,
                    // Invalid; address is required.
                    return ParameterizedCommandBuilder.PICommandBuilder(parameters.ContainsKey("materialInfoEnum") ? Enum<MaterialInfoEnum>("materialInfoEnum") : default, Convert.ToString(Get("address")));
                case CommandConstant.COMMAND_DO:
                    return ParameterizedCommandBuilder.DOCommandBuilder(Int("length"));
            }
            return null;
        }

        private object Get(string name)
        {
            if (!parameters.TryGetValue(name, out object value))
            {
                throw new LanrotorException("Missing parameter " + name + " for command " + command.Id);
            }
            return value;
        }

        private int Int(string name) => Convert.ToInt32(Get(name));

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        /// member.
        /// </summary>
        private T Enum<T>(string name) where T : struct => (T)System.Enum.Parse(typeof(T), Convert.ToString(Get(name)));
    }
}
