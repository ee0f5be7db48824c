/*
 * Builds toolbar command lists: each Add creates a CommandContext from an action or a task, sets
 * its text key, icon and alignment, appends it and returns it for further setup.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using FontAwesome.WPF;

namespace DalbeDex.Core.DataContexts.Commands
{
    /// <summary>
    /// The bindable commands of a toolbar or of a work-area item.
    /// </summary>
    public class CommandListContext : DataListContextBase<CommandContext>
    {
        public CommandListContext(params CommandContext[] commands)
        {
            // Passing null as the params array leaves the list empty instead of failing in
            // AddRange.
            if (commands != null)
                AddRange(commands);
        }

        public CommandContext Add(Action execute, string resource, FontAwesomeIcon icon, HorizontalAlignment align)
        {
            return Add(new CommandContext(execute), resource, icon, align);
        }

        public CommandContext Add(Func<Task> execute, string resource, FontAwesomeIcon icon, HorizontalAlignment align)
        {
            return Add(new CommandContext(execute), resource, icon, align);
        }

        private CommandContext Add(CommandContext command, string resource, FontAwesomeIcon icon, HorizontalAlignment align)
        {
            // Resource is set before Add, so the caption is already filled when the list raises
            // its change.
            command.Resource = resource;
            command.Icon = icon;
            command.Align = align;
            Add(command);
            return command;
        }
    }
}
