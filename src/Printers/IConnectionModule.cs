/*
 * Internal connection contract: Connect takes an address string and returns a bool. The three
 * SendData overloads take text, one byte array or an array of byte arrays, and each returns a
 * LanroTorResponse.
 */
namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// 连接打印机
    /// </summary>
    internal interface IConnectionModule
    {
       
        bool Connect(string address);


        LanroTorResponse SendData(string data);


        LanroTorResponse SendData(byte[] data);


        LanroTorResponse SendData(byte[][] data);
    }
}
