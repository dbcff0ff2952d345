namespace ToolBox
{
	/// <summary>
	/// Report progress as T type objects.
	/// </summary>
	/// <typeparam name="T">The type to report as progress.</typeparam>
	public interface IProgress<in T>
	{
		/// <summary>
		/// T is contravariant, so an IProgress&lt;object&gt; can stand in for
		/// IProgress&lt;string&gt;.
		/// </summary>
		void Report(T value);
	}
}
