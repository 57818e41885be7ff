/*
 * Callbacks that report success or failure separately for starting a session and for ending it.
 */
namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public interface ISessionCallback
    {
        void OnStartSessionSuccess();
        void OnStartSessionFail();
        void OnEndSessionSuccess();
        void OnEndSessionFail();
    }
}
