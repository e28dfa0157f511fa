namespace Utilities.FTPHelpers
{
    /// <summary>
    /// Адрес файлового сервера, с которым программа обменивается файлами.
    /// </summary>
    public static class FileExchanger
    {
        public static string IpAddress { get; private set; }

        public static int Port { get; private set; }

        public static void Initialize(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
        }
    }
}
