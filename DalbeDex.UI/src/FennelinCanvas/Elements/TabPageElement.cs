/*
 * Keeps one tab page's header button in line with the page's state. Each page holds default,
 * active and disabled settings built on the parent container's matching settings, and
 * UpdateElement picks one of them by state and renders it onto HeaderButton. It runs after each
 * settings update, after "active" or "disabled" changes, and whenever the page raises NeedUpdate.
 * Resource changes re-apply the chosen settings' text through OnResourceChanged.
 */
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class TabPageElement : UIElement<TabContainerPageControl>
    {
        public TabPageElement(UIElement parent, UIModule module, TabContainerPageControl element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
            // NeedUpdate redraws the header from the current state without a full settings update.
            Element.NeedUpdate += (s, e) =>
            {
                UpdateElement();
            };
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            Element.Dispatcher.Invoke(() =>
            {
                // Same priority as UpdateElement, so the resource refresh applies to the settings
                // that are currently on screen.
                if (Element.IsSelected)
                {
                    Element.ActivePage.OnResourceChanged(Element.HeaderButton, Module);
                }
                else if (!Element.IsEnabled)
                {
                    Element.DisabledPage.OnResourceChanged(Element.HeaderButton, Module);
                }
                else
                {
                    Element.DefaultPage.OnResourceChanged(Element.HeaderButton, Module);
                }
            });
        }

        private void UpdateElement()
        {
            // Selected wins over disabled: a page that is both selected and disabled renders with
            // its active settings.
            if (Element.IsSelected)
            {
                Element.ActivePage.ToButton(Element.HeaderButton, Module);
            }
            else if (!Element.IsEnabled)
            {
                Element.DisabledPage.ToButton(Element.HeaderButton, Module);
            }
            else
            {
                Element.DefaultPage.ToButton(Element.HeaderButton, Module);
            }
        }

        protected override void UpdateInternal(
            UIElement parent,
            LuaTableWrapper settings)
        {
            // The parent's TabContainerControl provides the base settings each page state builds
            // on.
            var parentControl = parent.Element as TabContainerControl;

            // Size, margin and alignment go to the header through the page settings; the other
            // common keys apply to the page itself.
            var common = new LuaTableWrapper();
            foreach (var key in new[] { "visibility", "opacity", "row", "column", "rowSpan", "columnSpan", "minWidth", "maxWidth", "minHeight", "maxHeight" })
            {
                common[key] = settings[key];
            }
            base.UpdateInternal(parent, common);

            // The page text is reused below as the fallback for the active and disabled states.
            var text = settings["text"];

            // The default settings come from the whole page table; they are created once and
            // updated in place on later calls.
            if (Element.DefaultPage == null)
            {
                Element.DefaultPage = new TabContainerPageSettings(
                    parentControl.DefaultPage,
                    settings);
            }
            else
            {
                Element.DefaultPage.Update(settings);
            }

            var activePageSettings = LuaWrapperHelper.GetTable(settings, "activePage");
            // An "activePage" table without "text" gets the page text written into it, so the
            // script's own table keeps that entry; without an "activePage" table, null is passed
            // on. The same holds for "disabledPage" below.
            if (activePageSettings != null && activePageSettings["text"] == null)
            {
                activePageSettings["text"] = text;
            }
            if (Element.ActivePage == null)
            {
                Element.ActivePage = new TabContainerPageSettings(
                    parentControl.ActivePage,
                    activePageSettings);
            }
            else
            {
                Element.ActivePage.Update(activePageSettings);
            }

            var disabledPageSettings = LuaWrapperHelper.GetTable(settings, "disabledPage");
            if (disabledPageSettings != null && disabledPageSettings["text"] == null)
            {
                disabledPageSettings["text"] = text;
            }
            if (Element.DisabledPage == null)
            {
                Element.DisabledPage = new TabContainerPageSettings(
                    parentControl.DisabledPage,
                    disabledPageSettings);
            }
            else
            {
                Element.DisabledPage.Update(disabledPageSettings);
            }

            UpdateElement();

            // For example, {active=true} selects the page and redraws its header with the active
            // settings, while an absent key leaves the selection alone.
            var active = LuaWrapperHelper.GetBool(settings, "active");

            if (active != null)
            {
                Element.IsSelected = active.Value;
                UpdateElement();
            }

            var disabled = LuaWrapperHelper.GetBool(settings, "disabled");

            if (disabled != null)
            {
                // disabled=true sets IsEnabled to false, which shows the disabled settings unless
                // the page is also selected.
                Element.IsEnabled = !disabled.Value;
                UpdateElement();
            }
        }
    }
}
