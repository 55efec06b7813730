// Stand-in for the external updater program that AppUpdater (014 SLDConnector.Updater, and 017's
// copy SLDController.Updater) runs from the application folder with /justcheck and /checknow.
// It always reports "no update": exit code 0xE0000011, which AppUpdater.ConvertReturn reads as no
// update available (only exit code 0 means an update). It downloads and installs nothing.
// Built as SLDControllerUpdater (this folder) and as SLDConnectorUpdater (Connector/).
const uint NoUpdateAvailable = 0xE0000011;

Console.WriteLine($"Updater stand-in {string.Join(' ', args)}: no update available");
return unchecked((int)NoUpdateAvailable);
