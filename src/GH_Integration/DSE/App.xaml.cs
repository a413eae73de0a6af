namespace Libra.GH_Integration.DSE
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App
    {
    }
}
