/*
 * A command with a string Id whose Execute returns an executor to configure and start it.
 */
namespace XT3000PrinterLibrary.Printers
{
    public interface ICommand
    {
        string Id { get; }

        ICommandExecutor Execute();
    }
}
