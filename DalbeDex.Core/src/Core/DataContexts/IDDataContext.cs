/*
 * Holds an ID that anyone can read but only subclasses can set, through SetProperty.
 */
namespace DalbeDex.Core.DataContexts
{
	public class IDDataContext : DataContextBase
	{
		private string _id;
		public string ID
		{
			get => _id;
			protected set => SetProperty(ref _id, value);
		}
	}
}
