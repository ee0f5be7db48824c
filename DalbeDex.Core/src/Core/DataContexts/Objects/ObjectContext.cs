/*
 * Forms the base view model for catalogue objects: it adds an icon image, a main image, a command
 * list and an icon brush on top of the localized name and description. Translate pushes the DTO's
 * image references into the two image contexts and passes the locale on to the commands.
 * Descriptions are wrapped into a small HTML page so they can be shown as preformatted text.
 */
using DalbeDex.Core.DataContexts.Commands;
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Core.Utils;
using System.Text;
using System.Windows.Media;

namespace DalbeDex.Core.DataContexts.Objects
{
    public abstract class ObjectContext<T> : ObjectContextBase<T, ObjectLocaleDto>, IIconNameContext
        where T : ObjectDto
    {
        private readonly ImageContext _icon;
        private readonly ImageContext _image;
        private readonly CommandListContext _commands;
        private Brush _brush;

        protected override void Translate(T dto, ObjectLocaleDto dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);
            // The icon context gets both the icon and the image references, and the image context
            // gets only the image.
            this.SetImageContext(this.Icon, dto?.Icon, dto?.Image);
            this.SetImageContext(this.Image, dto?.Image);
            this._commands.ChangeLocale(locale);
        }

        protected override string FormatDescription(string description)
        {
            return WrapToHtml(description);
        }

        /// <summary>
        /// Empty or null text gives null, so a missing description stays null instead of becoming
        /// an empty page. Text goes inside a pre element, so its line breaks and spacing show
        /// exactly as written.
        /// </summary>
        static private string WrapToHtml(string text)
        {
            if (text.IsNullOrEmpty())
                return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine(@"
                <style>
                    html, body, pre { 
                        overflow: hidden; 
                        background-color: #D3D3D3; 
                        padding: 0; 
                        font-family: Segoe UI;
                        line-heigth: 24px;
                        font-size: 16px;
    	                margin: 0;
                    }
                    p {
    	                margin: 0;
    	                padding: 0;
                    }
                    h1 {
    	                line-height: 48px;
                        font-size: 32px;
                    }
                    h2 {
    	                line-height: 36px;
                        font-size: 24px;
                    }
                    h3 {
    	                line-height: 28px!important;
                        font-size: 18px!important;
                    }
                    ol, ul {
                        padding-left: 40px;
                    }
                </style>
            ");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<pre>");
            sb.AppendLine(text);
            sb.AppendLine("</pre>");
            sb.AppendLine("</body>");
            sb.Append("</html>");
            return sb.ToString();
        }

        /// <summary>
        /// Objects start with a black brush until a subclass picks another colour.
        /// </summary>
        public ObjectContext()
        {
            this._image = new ImageContext();
            this._icon = new ImageContext();
            this._commands = new CommandListContext(null);
            this._brush = Brushes.Black;
        }

        /// <summary>
        /// The base is disposed first, then the owned image and command contexts.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this._image.Dispose();
            this._icon.Dispose();
            this._commands.Dispose();
        }

        public ImageContext Icon => _icon;
        public ImageContext Image => _image;
        public CommandListContext Commands => _commands;

        /// <summary>
        /// Получить или установить цвет иконки объекта.
        /// </summary>
        public Brush Brush
        {
            get { return _brush; }
            set { this.SetProperty(ref _brush, value); }
        }
    }
}
