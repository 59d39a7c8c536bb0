using System;

namespace WelroDor.Example
{
    /// <summary>
    /// Plays a COM client's part: holds a WelroDor by IWelroDor and prints each line the device sends.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            IWelroDor Port = new WelroDor();
            Port.Open(args.Length > 0 ? args[0] : "");
            while (!Port.IsError)
            {
                string Line = Port.ReadLine();
                if (!Port.IsError)
                {
                    Console.WriteLine(Line);
                }
            }
            Console.WriteLine(Port.ErrorMessage);
            Port.Close();
        }
    }
}
