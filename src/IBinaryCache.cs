using System;

namespace ToolBox
{
	public delegate void ConnectionStartingDelegate (System.Threading.CancellationToken cancellationToken);
	/// <summary>
	/// bytesRead is nullable, so handlers must cope with no byte count.
	/// </summary>
	public delegate void ConnectionDoneDelegate (TimeSpan elapsed, long? bytesRead);

	public interface IBinaryCache
	{
		/// <summary>
		/// Constraints how much the cache stores as binary data. Default is maximum available size on the storage device.
		/// </summary>
		long? CacheDataSize { get; set; }
		int Count          { get; }
		long CurrentSize   { get; }
		/// <summary>
		/// Constraints how many items can be stored in the cache, if exceeded will start to delete by LRU algorithm. Default is no limit.
		/// </summary>
		int? MaxItems { get; set; }
		TimeSpan? ValidPeriod { get; set; }
		/// <summary>
		/// Nullable settings mean unset when null.
		/// </summary>
		int? Throttle { get; set; }

		void Init();
		/// <summary>
		/// The async forms hand back IAsyncResult so callers can wait or poll.
		/// </summary>
		IAsyncResult InitAsync();
		void Done();
		IAsyncResult DoneAsync();
		/// <summary>
		/// Items are keyed by the pair of type and id, not by id alone.
		/// </summary>
		void Add(string type, string id, byte[] data);
		bool Exists(string type, string id);
		/// <summary>
		/// The bool tells whether the item was found; data is the out value.
		/// </summary>
		bool Get(string type, string id, out byte[] data);
		bool Drop(string type, string id);

		/// <summary>
		/// Force storage of the cache to be synchronized. Normally this is not needed because
		/// the cache is automatically saved before application shut-down.
		/// </summary>
		void Save();

		void Clear();

		void GarbageCollect();

		void RegisterIgnoredType(string type);
		void RegisterNonCompressableType(string type);		// do not try to compress files of this type (like JPG, PNG, compressed data, etc...)
		void RegisterItemValidation(string type, TimeSpan validation);
	}
}
