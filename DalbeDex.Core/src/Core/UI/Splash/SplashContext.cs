using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.UI.Splash
{
    public class SplashContext : DataContextBase
    {
        /// <summary>
        /// Read on every access; requires FennelinApplication to be the running Application.
        /// </summary>
        public ApplicationContext App => FennelinApplication.Current.Context;
    }
}
