using System.Runtime.InteropServices;

namespace WelroDor
{
    /// <summary>
    /// The interface by which COM clients hold a WelroDor.
    /// </summary>
    [ComVisible(true)]
    public interface IWelroDor
    {
        bool IsError { get; }
        string ErrorMessage { get; }

        void Open(string Port);
        string ReadLine();
        void Close();
    }
}
