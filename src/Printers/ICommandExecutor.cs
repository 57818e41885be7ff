/*
 * Fluent setup for running a command. Each setter returns an executor so calls can chain, covering
 * named parameters of four types, result and error callbacks, a retry count and a timeout in
 * milliseconds; Start then runs it.
 */
namespace XT3000PrinterLibrary.Printers
{
    public interface ICommandExecutor
    {
        ICommandExecutor SetParameter(string name, bool value);

        ICommandExecutor SetParameter(string name, int value);

        ICommandExecutor SetParameter(string name, decimal value);

        ICommandExecutor SetParameter(string name, string value);

        ICommandExecutor SetCallback(CommandResultCallback callback);

        ICommandExecutor SetErrorCallback(CommandErrorCallback callback);

        ICommandExecutor SetRetryCount(int count);

        ICommandExecutor SetTimeout(long timeoutMs);

        void Start();
    }
}
