/*
 * Lists the languages the app loads data for; DataLoader loops over every value.
 */
namespace Ixvirel.Renlania.Map.Data
{
    public enum AppLCID
    {
        de,
        en
    }
}
