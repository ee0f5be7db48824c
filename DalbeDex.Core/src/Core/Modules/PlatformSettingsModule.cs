/*
 * Holds the platform language, starting as "en", and reports the logged-in user's name, or null
 * when no user is logged in. Changing Language raises PropertyChanged with the LANGUAGE key and
 * the new value. Both properties are marked Setter = false, and Clear forwards to the event's own
 * Clear.
 */
using DalbeDex.Core.Services.DataManager;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Reflection.Attributes;

namespace DalbeDex.Core.Modules
{
    [PlatformModule]
    public class PlatformSettingsModule : PlatformModule
    {
        [PlatformConst]
        public const string LANGUAGE = "language";

        private const string DEFAULT_LANGUAGE = "en";

        private readonly LuaEvent _propertyChanged;

        private string _language;

        public PlatformSettingsModule(Platform platform) : base(platform)
        {
            _propertyChanged = new LuaEvent(this);
            _language = DEFAULT_LANGUAGE;
        }

        public void Clear()
        {
            _propertyChanged.Clear();
        }

        [PlatformProperty(Setter = false)]
        public string Language
        {
            get { return _language; }
            set
            {
                // The event fires only on a real change; setting the same language twice raises it
                // once.
                if (_language != value)
                {
                    _language = value;
                    _propertyChanged.Emit(LANGUAGE, value);
                }
            }
        }

        [PlatformProperty(Setter = false)]
        public string User
        {
            get
            {
                return Local.Settings.User.LoggedIn ? Local.Settings.User.Name : null;
            }
        }

        [PlatformEvent]
        public LuaEvent PropertyChanged
        {
            get { return _propertyChanged; }
        }

    }
}
