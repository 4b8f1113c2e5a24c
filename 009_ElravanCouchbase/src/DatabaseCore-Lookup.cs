/*
 * Runs lookup queries for DatabaseCore against one of two backends, chosen per call by
 * GetQuerySource: a N1QL string sent to Manager.TheCluster for the server, or a Couchbase Lite
 * QueryBuilder query over the local Database for mobile. Most server queries select only document
 * ids or a count, pass the result through QueryHelpers.CheckQueryResult, and then load each full
 * document by id with Get or GetAsync. Card groupings are limited to the current user's firm,
 * taken from Manager.User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Exceptions;
using Elravan.Couchbase.Data;
using Elravan.Couchbase.User;

namespace Elravan.Couchbase
{
	public partial class DatabaseCore : 
		DatabaseBase,
		IDatabaseCoreBase
	{
		/// <summary>
		/// Finds the groupings of one card that are owned by the caller's firm. It queries their
		/// ids first and then loads each grouping document separately.
		/// </summary>
		public async Task<IEnumerable<IUserCardGrouping>> GetCardGroupingsAsync( Guid cardId )
		{
			var groupings = new List<IUserCardGrouping>();
			// A missing user or a null FirmGuid throws UserFirmNotSetException before any query
			// runs.
			var firmId = Manager.User?.FirmGuid ?? throw new UserFirmNotSetException();

			switch( GetQuerySource() )
			{
				case QuerySources.Server:
					{
						var rows = await Manager.TheCluster.QueryAsync<dynamic>(
							$@"SELECT meta().id FROM `{BucketName}` 
									WHERE {CreateDocumentTypeIdFilterForServer( nameof( UserCardGrouping ) )} 
									AND {nameof( IUserCardGrouping.OwnerFirmGuid )}='{firmId}'
									AND {nameof( IUserCardGrouping.CardGuid )}='{cardId}'" );
						QueryHelpers.CheckQueryResult( rows );

						// Each row costs one synchronous Get call, even though the loop itself is
						// asynchronous.
						await foreach( var row in rows.Rows )
						{
							groupings.Add(
								Get<UserCardGrouping>( (string)row.id )
							);
						}
					}
					break;
				case QuerySources.Mobile:
					{
						// The mobile filter uses the same three conditions as the server WHERE
						// clause, comparing both guids as strings from ToString.
						var filter = CreateDocumentTypeIdFilter( nameof( UserCardGrouping ) )
											.And( global::Couchbase.Lite.Query.Expression.Property( nameof( IUserCardGrouping.CardGuid ) ).EqualTo( global::Couchbase.Lite.Query.Expression.String( cardId.ToString() ) ) )
											.And( global::Couchbase.Lite.Query.Expression.Property( nameof( IUserCardGrouping.OwnerFirmGuid ) ).EqualTo( global::Couchbase.Lite.Query.Expression.String( firmId.ToString() ) ) );
						var qr = global::Couchbase.Lite.Query.QueryBuilder.Select( global::Couchbase.Lite.Query.SelectResult.Expression( global::Couchbase.Lite.Query.Meta.ID ) )
								.From( global::Couchbase.Lite.Query.DataSource.Database( Database ) )
								.Where( filter );
						foreach( var row in qr.Execute() )
						{
							groupings.Add(
								Get<UserCardGrouping>( row.GetId() )
							);
						}
						break;
					}
			}
			// If the query source matches neither case, the list comes back empty.
			return groupings;

		}

		public async Task<IEnumerable<IContact>> GetContactsAsync( Guid noteId )
		{
			await Task.CompletedTask;
			return null;
		}

		/// <summary>
		/// Returns true when at least one Note document references the contact.
		/// </summary>
		public async Task<bool> IsContactInUseAsync( Guid contactId )
		{
			switch( GetQuerySource() )
			{
				case QuerySources.Server:
					{
						var rows = await Manager.TheCluster.QueryAsync<dynamic>
									(
										$"SELECT COUNT(*) AS count FROM {BucketName} WHERE {CreateDocumentTypeIdFilterForServer( nameof( Note ) )} AND {nameof( INote.ContactId )}='{contactId}'"
									).ConfigureAwait( false );
						QueryHelpers.CheckQueryResult( rows );

						var row = await rows.FirstOrDefaultAsync().ConfigureAwait( false );

						// A missing row counts as not in use, so an empty result yields false.
						return row != null && row.count > 0;
					}
				case QuerySources.Mobile:
					{
						using( var qry = global::Couchbase.Lite.Query.QueryBuilder.Select( global::Couchbase.Lite.Query.SelectResult.Expression( global::Couchbase.Lite.Query.Function.Count( global::Couchbase.Lite.Query.Expression.Property( "RowId" ) ) ).As( "count" ) )
								.From( global::Couchbase.Lite.Query.DataSource.Database( Database ) )
								.Where( CreateDocumentTypeIdFilter( nameof( Note ) )
									.And( global::Couchbase.Lite.Query.Expression.Property( nameof( INote.ContactId ) ).EqualTo( global::Couchbase.Lite.Query.Expression.String( contactId.ToString() ) ) )
								) )
						{
							// The aggregate gives a single row, so the answer is taken from the
							// first row. With no rows, the method falls through and returns false.
							foreach( var row in qry.Execute() )
							{
								return ( row.GetInt( "count" ) > 0 );
							}
						}

						break;
					}
			}

			return false;
		}

		/// <summary>
		/// Synchronous check for whether any Note has this card guid. The server branch runs the
		/// async query on the thread pool and blocks until it ends; GetAwaiter().GetResult()
		/// rethrows a failure from CheckQueryResult unwrapped.
		/// </summary>
		public bool NotesExist( Guid cardGuid )
		{
			switch( GetQuerySource() )
			{
				case QuerySources.Server:
					{
						// This local is written inside the lambda, and the blocking wait makes
						// that write visible before the comparison below.
						var noteCount = 0;
						Task.Run( async () =>
						{
							var rows = await Manager.TheCluster.QueryAsync<dynamic>
									(
										$"SELECT COUNT(*) AS NoteCount FROM {BucketName} WHERE {CreateDocumentTypeIdFilterForServer( nameof( Note ) )} AND {nameof( INote.CardGuid )} = '{cardGuid}';"
									).ConfigureAwait( false);
							QueryHelpers.CheckQueryResult( rows );

							var row = await rows.FirstOrDefaultAsync().ConfigureAwait( false );
							if( row != null )
							{
								// Only a positive count is copied, so a count of zero leaves
								// noteCount at 0.
								if( row.NoteCount > 0 )
								{
									noteCount = row.NoteCount;
								}
							}
						} ).GetAwaiter().GetResult();

						return ( noteCount > 0 );
					}
				case QuerySources.Mobile:
					{
						// Count over Expression.All counts every Note matching the card, whatever
						// properties it has.
						using( var qry = global::Couchbase.Lite.Query.QueryBuilder.Select( global::Couchbase.Lite.Query.SelectResult.Expression( global::Couchbase.Lite.Query.Function.Count( global::Couchbase.Lite.Query.Expression.All() ) ).As( "NoteCount" ) )
								.From( global::Couchbase.Lite.Query.DataSource.Database( Database ) )
								.Where( CreateDocumentTypeIdFilter( nameof( Note ) )
									.And( global::Couchbase.Lite.Query.Expression.Property( nameof( INote.CardGuid ) ).EqualTo( global::Couchbase.Lite.Query.Expression.String( cardGuid.ToString() ) ) )
								) )
						{
							foreach( var row in qry.Execute() )
							{
								return ( row.GetInt( "NoteCount" ) > 0 );
							}
						}

						break;
					}
			}

			return false;
		}

		/// <summary>
		/// Builds a temporary BookVolume only to read its Id, so the lookup key matches whatever
		/// BookVolume.Id derives from Volume.
		/// </summary>
		public IBookVolume GetVolume( string volume )
		{
			var id = new BookVolume() { Volume = volume }.Id;
			return Get<BookVolume>( id );
		}

		/// <summary>
		/// Only the server is supported; on mobile the method throws NotImplementedException.
		/// </summary>
		public async Task<IEnumerable<IBookVolume>> ListVolumesAsync( bool currentOnly = true, Guid? userId = null )
		{
			var volumes = new List<BookVolume>();

			switch( GetQuerySource() )
			{
				case QuerySources.Server:
					{
						// The query orders by StartDate, but the result is sorted again below.
						// Because that sort is stable, volumes from the same book year keep their
						// StartDate-descending order.
						var rows = await Manager.TheCluster.QueryAsync<dynamic>(
							"SELECT meta().id AS id FROM " + BucketName + " WHERE " + CreateDocumentTypeIdFilterForServer( nameof( BookVolume ) ) + " ORDER BY StartDate DESC"
						).ConfigureAwait( false );
						QueryHelpers.CheckQueryResult( rows );

						await foreach( var row in rows.Rows )
						{
							var volume = await GetAsync<BookVolume>( (string)row.id ).ConfigureAwait( false );

							// Every volume is loaded before filtering. With currentOnly true,
							// which is the default, only volumes whose IsCurrent is true are kept.
							if( !currentOnly || volume.IsCurrent() )
							{
								volumes.Add( volume );
							}
						}
						break;
					}
				case QuerySources.Mobile:
					throw new NotImplementedException( $"{nameof( ListVolumesAsync )} is not yet implemented for mobile!" );
			}

			// The ordering is deferred, so sorting happens when the caller enumerates the result.
			return volumes.OrderByDescending( v => v.BookYearFromVolume() );

		}

		/// <summary>
		/// Both backends return user types sorted by Description, loading each one by its id.
		/// </summary>
		public async Task<IEnumerable<IUserType>> GetUserTypesAsync()
		{
			var list = new List<UserType>();

			switch( GetQuerySource() )
			{
				case QuerySources.Server:
					{
						var rows = await Manager.TheCluster.QueryAsync<dynamic>( "SELECT meta().id AS id FROM " + BucketName + " WHERE " + CreateDocumentTypeIdFilterForServer( nameof( UserType ) ) + " ORDER BY Description" );
						QueryHelpers.CheckQueryResult( rows );

						await foreach( var row in rows.Rows )
						{
							var userType = await GetAsync<UserType>( (string)row.id ).ConfigureAwait( false );
							list.Add( userType );
						}
						break;
					}
				case QuerySources.Mobile:
					{
						using( var qry = global::Couchbase.Lite.Query.QueryBuilder.Select( global::Couchbase.Lite.Query.SelectResult.Expression( global::Couchbase.Lite.Query.Meta.ID ) )
										.From( global::Couchbase.Lite.Query.DataSource.Database( Database ) )
										.Where( CreateDocumentTypeIdFilter( nameof( UserType ) ) )
										.OrderBy(
											global::Couchbase.Lite.Query.Ordering.Property( nameof( IUserType.Description ) )
										) )
						{
							foreach( var row in qry.Execute() )
							{
								list.Add(
									Get<UserType>( row.GetId() )
								);
							}
						}
						break;
					}
			}

			return list;
		}

		public async Task<IUserType> GetUserTypeAsync( Guid? rowId )
		{
			// A null rowId returns null without touching the database.
			if( !rowId.HasValue )
			{
				return null;
			}

			// As in GetVolume, a throwaway instance with only RowId set supplies the document Id
			// to load.
			var type = new UserType() { RowId = rowId.Value };
			return await GetAsync<UserType>( type.Id );
		}
	}
}
