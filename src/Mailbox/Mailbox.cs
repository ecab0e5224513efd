/*
 * Models the mailbox payload and its paged loading. Mailbox holds totals and categories and raises
 * OnCountChanges after each deserialization. BatchManager keeps one Batch of known message ids per
 * category id and hands that same object to every request, so requests update it in place. A Batch
 * spans ids from first (highest) down to last (lowest), as Contains shows. RefreshRequest pages
 * down from the newest messages until its pages meet the known span, then widens or replaces that
 * span.
 */
using System;
using System.Collections.Generic;
using static JsonSerializable;
using static NetMsg;

namespace Mailbox
{
	public class Mailbox : ISerializable
	{
		public Counts totals;
		public List<Category> categories;
		public BatchManager batchManager = new BatchManager();

		public event Action OnCountChanges;
		
		public virtual void Serialize( IStreamSerializer s )
		{
			s.Serialize( "totals", ref totals );
			s.SerializeList( "categories", ref categories );

			// Raised on every deserialization, whether or not the counts changed.
			if( OnCountChanges != null )
				OnCountChanges();
		}

		/// <summary>
		/// Uses an ordinal, case-insensitive match; the first matching category wins, and null
		/// means none matched.
		/// </summary>
		public Category CategoryForStore( string store )
		{
			for( int i=0; i<categories.Count; i++ )
			{
				if( string.Equals(categories[i].store, store, StringComparison.OrdinalIgnoreCase) )
					return categories[i];
			}

			return null;
		}
	}

	public class Attachment : ISerializable
	{
		public string id;
		public EntitlementSpec spec;
		public string state;

		public void Serialize( IStreamSerializer s )
		{
			s.Serialize( "id", ref id );
			s.Serialize( "wrapped", ref spec );
			s.Serialize( "state", ref state );
		}
	}

	public class EntitlementSpec : ISerializable
	{
		public string symbol;
		public string specialization;
		public string action;
		public int quantity;

		public void Serialize( IStreamSerializer s )
		{
			s.Serialize( "symbol", ref symbol );
			s.Serialize( "specialization", ref specialization );
			s.Serialize( "action", ref action );
			s.Serialize( "quantity", ref quantity );
		}
	}

	public class UpdateResponse : ISerializable
	{
		public MessageEvent[] Events;
		
		public void Serialize( IStreamSerializer s )
		{
			s.SerializeArray<MessageEvent>( "events", ref Events );
		}
	}
	
	public class MessageEvent : ISerializable
	{
		public long MailId;
		public string Category;
		public string EventType;
		
		public void Serialize( IStreamSerializer s )
		{
			s.Serialize( "mailId", ref MailId );
			s.Serialize( "category", ref Category );
			s.Serialize( "event", ref EventType );
		}
	}
	
	public class BatchManager
	{
		public const int LOAD_BATCH_SIZE = 15;
		public const int MAX_FETCH_FROM_TOP_ATTEMPTS = 4;

		private Dictionary<int, Batch> _categoryRanges = new Dictionary<int, Batch>();
		private Dictionary<int, bool> _categoryAtBottom = new Dictionary<int, bool>();

		public bool CategoryIsAtBottom( Category category )
		{
			bool result;
			// A category that was never marked yields the default false.
			_categoryAtBottom.TryGetValue( category.id, out result );
			return result;
		}

		public void SetCategoryAtBottom( Category category )
		{
			_categoryAtBottom[ category.id ] = true;
		}

		public BaseRequest FetchMessagesFromTop( Category category )
		{
			var result = new RefreshRequest( category, GetOrMakeKnownBatch(category) );
			result.Send();
			return result;
		}

		public BaseRequest FetchOlderMessagesFromBottom( Category category )
		{
			var result = new OlderRequest( category, GetOrMakeKnownBatch(category) );
			result.Send();
			return result;
		}

		/// <summary>
		/// Creates and stores an empty Batch on first use, so later calls for the same category id
		/// return the same instance.
		/// </summary>
		public Batch GetOrMakeKnownBatch( Category category )
		{
			Batch result;
			if( ! _categoryRanges.TryGetValue(category.id, out result) )
			{
				result = new Batch();
				_categoryRanges[ category.id ] = result;
			}
			return result;
		}
	}

	public class Batch
	{
		public long first;
		public long last;

		/// <summary>
		/// A zero in last marks a batch with no messages.
		/// </summary>
		public bool IsEmpty { get { return last == 0; } }

		/// <summary>
		/// Extends this span downward with other's tail: for this 100..86 and other 85..71 the
		/// result is 100..71. An empty this also takes other's first, and an empty other changes
		/// nothing.
		/// </summary>
		public void MergeTail( Batch other )
		{
			if( other.IsEmpty )
				return;

			if( IsEmpty )
				this.first = other.first;

			this.last = other.last;
		}

		/// <summary>
		/// True when other is non-empty and this batch's last id is at or below other's first, so
		/// the spans touch or overlap. For example, last 86 against other's first 90 gives true.
		/// </summary>
		public bool TailsIntersects( Batch other )
		{
			return !other.IsEmpty && !(this.last > other.first);
		}

		public bool Contains( MessageDetails msg )
		{
			// Inclusive range, with first as the upper bound and last as the lower.
			return msg.msgId <= this.first && msg.msgId >= this.last;
		}

		public override string ToString()
		{
			return string.Format( "first={0} last={1}", first, last );
		}
	}

	public class BatchEphemeral : Batch, ISerializable
	{
		public int count;

		public void Serialize( IStreamSerializer s )
		{
			s.Serialize( "first", ref first );
			s.Serialize( "last", ref last );
			s.Serialize( "count", ref count );
		}

		public override string ToString()
		{
			return string.Format( "first={0} last={1} count={2}", first, last, count );
		}
	}

	public abstract class BaseRequest
	{
		protected Category category;
		protected Batch knownBatch;
		protected int? serializationId;

		/// <summary>
		/// Invoked only from the success path; OnErrorResponse does not call it.
		/// </summary>
		public Action Complete;

		protected BaseRequest( Category category, Batch knownBatch )
		{
			this.category = category;
			this.knownBatch = knownBatch;
		}

		public abstract void Send();

		protected static BatchEphemeral ParseResponse( Response response )
		{
			var result = new BatchEphemeral();
			response.DeserializeInto( result );
			return result;
		}

		protected static void OnErrorResponse( Response response )
		{
			ErrorPanel.DoStandardError( response );
		}

		protected void OnComplete()
		{
			if( this.Complete != null )
				this.Complete();
		}

		/// <summary>
		/// Writes into the shared known batch held by BatchManager, so the new span persists for
		/// the category.
		/// </summary>
		protected void ReplaceKnown( Batch batch, bool tooManyAttempts=false )
		{
			knownBatch.first = batch.first;
			knownBatch.last = batch.last;
		}
	}

	public class RefreshRequest : BaseRequest
	{
		private Batch requestBatch;
		/// <summary>
		/// Counts requests sent; it starts at 1 to cover the first Send.
		/// </summary>
		private int attemptCount = 1;

		public RefreshRequest( Category category, Batch knownBatch ) : base(category, knownBatch)
		{
			requestBatch = new Batch();
		}

		public override void Send()
		{
			// Pages from requestBatch.last, which is 0 on the first call and afterwards the lowest
			// id received so far.
			MailboxMessages.ListWithBodySerialized( "received", category.store, requestBatch.last, BatchManager.LOAD_BATCH_SIZE, ref serializationId, OnSuccessResponse, OnErrorResponse );
		}

		private void OnSuccessResponse( Response response )
		{
			var responseBatch = BaseRequest.ParseResponse( response );
			requestBatch.MergeTail( responseBatch );

			// The accumulated pages reached the known span, so only its top is raised to the
			// newest id fetched.
			if( responseBatch.TailsIntersects(knownBatch) )
			{
				knownBatch.first = requestBatch.first;
			}
			else 
			{
				var loadedWholeBatch = responseBatch.count == BatchManager.LOAD_BATCH_SIZE;
				// With a limit of 4, the fourth response raises the count to 5 and stops paging,
				// so at most four requests go out.
				var reachedAttemptLimit = ++attemptCount > BatchManager.MAX_FETCH_FROM_TOP_ATTEMPTS;

				// Paging continues only while there is a known span to reach and the last page was
				// full. A short page or an empty known batch ends the search, and the fetched span
				// replaces the known one.
				if( !knownBatch.IsEmpty && loadedWholeBatch && !reachedAttemptLimit )
				{
					Send();
					return;
				}

				ReplaceKnown( requestBatch, reachedAttemptLimit );
			}

			OnComplete();
		}
	}
}
