/*
 * Declares the routed UI commands PrintSerieDocs and PrintSerieTubeBarcodes, each created once in
 * the static constructor with its name as both text and name and PublicationCommands as owner
 * type.
 */
using System.Windows.Input;

namespace MethodicCreationLib.Commands
{
    public static class PublicationCommands
    {
        public static RoutedUICommand PrintSerieDocs { get; private set; }

        public static RoutedUICommand PrintSerieTubeBarcodes { get; private set; }

        static PublicationCommands()
        {
            PrintSerieDocs = new RoutedUICommand("PrintSerieDocs", "PrintSerieDocs", typeof(PublicationCommands));
            PrintSerieTubeBarcodes = new RoutedUICommand("PrintSerieTubeBarcodes", "PrintSerieTubeBarcodes", typeof(PublicationCommands));
        }
    }
}
