namespace DalbeDex.Core.Events
{
	/// <summary>
	/// Connected raises this with args built from its old and new value.
	/// </summary>
	public delegate void ChangedEventHandler<T>(object sender, ChangedEventArgs<T> e);

	public delegate void MesasgeEventHandler(object sender, MesasgeEventArgs e);
}
