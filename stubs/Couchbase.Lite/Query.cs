// Stand-in for Couchbase Lite 2.x (.NET): the query builder (Couchbase.Lite.Query) and indexes,
// evaluated for real over the stored documents in memory: left joins, where, like, in, between,
// arithmetic, the called functions, count (one group over all rows), ordering in N1QL collation
// order, distinct, limit/offset. Deleted documents never match. A full-text index match is a
// case-insensitive word match over the index's properties ("word*" matches a word prefix).
// Value indexes only record their names; results do not depend on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Couchbase.Lite.Query
{
	#region Expressions

	public interface IExpression
	{
		IExpression EqualTo(IExpression expression);
		IExpression NotEqualTo(IExpression expression);
		IExpression GreaterThan(IExpression expression);
		IExpression GreaterThanOrEqualTo(IExpression expression);
		IExpression LessThan(IExpression expression);
		IExpression LessThanOrEqualTo(IExpression expression);
		IExpression Like(IExpression expression);
		IExpression In(params IExpression[] expressions);
		IExpression Between(IExpression expression1, IExpression expression2);
		IExpression And(IExpression expression);
		IExpression Or(IExpression expression);
		IExpression Add(IExpression expression);
		IExpression Subtract(IExpression expression);
		IExpression Multiply(IExpression expression);
		IExpression IsNullOrMissing();
		IExpression NotNullOrMissing();
	}

	public interface IPropertyExpression : IExpression
	{
		IExpression From(string alias);
	}

	public interface IMetaExpression : IExpression
	{
		IExpression From(string alias);
	}

	/// <summary>What an expression is evaluated against: one joined row, or a group of them for aggregates.</summary>
	internal sealed class Ctx
	{
		public Dictionary<string, StoredDoc> Row;
		public string MainAlias;
		public List<Dictionary<string, StoredDoc>> Group;
		public Database Database;

		public StoredDoc Doc(string alias) => Row != null && Row.TryGetValue(alias ?? MainAlias, out var d) ? d : null;

		public Ctx With(Dictionary<string, StoredDoc> row) => new Ctx { Row = row, MainAlias = MainAlias, Group = Group, Database = Database };
	}

	internal class Expr : IPropertyExpression, IMetaExpression
	{
		public readonly Func<Ctx, object> Eval;
		public string ColumnName;
		public bool IsAggregate;
		private readonly Func<string, Expr> _from;

		public Expr(Func<Ctx, object> eval, string columnName = null, Func<string, Expr> from = null, bool aggregate = false)
		{
			Eval = eval;
			ColumnName = columnName;
			_from = from;
			IsAggregate = aggregate;
		}

		public static Expr Of(IExpression e) => (Expr)e;

		public static Expr Constant(object value)
		{
			var v = Values.Normalize(value);
			return new Expr(_ => v);
		}

		private Expr Binary(IExpression other, Func<object, object, object> op)
		{
			var o = Of(other);
			return new Expr(c => op(Eval(c), o.Eval(c)), aggregate: IsAggregate || o.IsAggregate);
		}

		private Expr Comparison(IExpression other, Func<int, bool> test) =>
			Binary(other, (a, b) => a == null || b == null ? null : (object)test(Values.Compare(a, b)));

		private static object Arithmetic(object a, object b, Func<long, long, long> onLong, Func<double, double, double> onDouble)
		{
			if (a is not (long or double) || b is not (long or double)) return null;
			return a is long la && b is long lb ? onLong(la, lb) : onDouble(Values.ToDouble(a), Values.ToDouble(b));
		}

		public IExpression From(string alias) => _from?.Invoke(alias) ?? this;

		public IExpression EqualTo(IExpression e) => Binary(e, (a, b) => a == null || b == null ? null : (object)Values.Equal(a, b));
		public IExpression NotEqualTo(IExpression e) => Binary(e, (a, b) => a == null || b == null ? null : (object)!Values.Equal(a, b));
		public IExpression GreaterThan(IExpression e) => Comparison(e, c => c > 0);
		public IExpression GreaterThanOrEqualTo(IExpression e) => Comparison(e, c => c >= 0);
		public IExpression LessThan(IExpression e) => Comparison(e, c => c < 0);
		public IExpression LessThanOrEqualTo(IExpression e) => Comparison(e, c => c <= 0);

		public IExpression Like(IExpression e) => Binary(e, (a, b) =>
		{
			if (a is not string s || b is not string pattern) return null;
			var regex = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return Regex.IsMatch(s, regex, RegexOptions.Singleline);
		});

		public IExpression In(params IExpression[] expressions)
		{
			var list = expressions.Select(Of).ToList();
			return new Expr(c =>
			{
				var v = Eval(c);
				return v == null ? null : (object)list.Any(x => Values.Equal(v, x.Eval(c)));
			});
		}

		public IExpression Between(IExpression expression1, IExpression expression2) =>
			GreaterThanOrEqualTo(expression1).And(LessThanOrEqualTo(expression2));

		/// <summary>
		/// Null operands count as false here, so a selected And or Or over a null comparison gives
		/// false where N1QL's three-valued logic gives null; as a Where filter both drop the row.
		/// </summary>
		public IExpression And(IExpression e) => Binary(e, (a, b) => Values.ToBool(a) && Values.ToBool(b));
		public IExpression Or(IExpression e) => Binary(e, (a, b) => Values.ToBool(a) || Values.ToBool(b));
		public IExpression Add(IExpression e) => Binary(e, (a, b) => Arithmetic(a, b, (x, y) => x + y, (x, y) => x + y));
		public IExpression Subtract(IExpression e) => Binary(e, (a, b) => Arithmetic(a, b, (x, y) => x - y, (x, y) => x - y));
		public IExpression Multiply(IExpression e) => Binary(e, (a, b) => Arithmetic(a, b, (x, y) => x * y, (x, y) => x * y));
		public IExpression IsNullOrMissing() => new Expr(c => Eval(c) == null, aggregate: IsAggregate);
		public IExpression NotNullOrMissing() => new Expr(c => Eval(c) != null, aggregate: IsAggregate);
	}

	public static class Expression
	{
		public static IPropertyExpression Property(string property) => PropertyFrom(property, null);

		private static Expr PropertyFrom(string path, string alias)
		{
			var parts = path.Split('.');
			return new Expr(c =>
			{
				object value = c.Doc(alias)?.Properties;
				foreach (var part in parts)
					value = value is Dictionary<string, object> map && map.TryGetValue(part, out var v) ? v : null;
				return value;
			}, parts[parts.Length - 1], a => PropertyFrom(path, a));
		}

		/// <summary>All properties of the (main) data source, as with "*".</summary>
		public static IPropertyExpression All() => AllFrom(null);

		private static Expr AllFrom(string alias) => new Expr(c => c.Doc(alias)?.Properties, null, AllFrom);

		public static IExpression Value(object value) => Expr.Constant(value);
		public static IExpression String(string value) => Expr.Constant(value);
		public static IExpression Int(int value) => Expr.Constant(value);
		public static IExpression Boolean(bool value) => Expr.Constant(value);
		public static IExpression Double(double value) => Expr.Constant(value);
		public static IExpression Float(float value) => Expr.Constant(value);
		public static IExpression Date(DateTimeOffset value) => Expr.Constant(value);
	}

	public static class Meta
	{
		public static IMetaExpression ID => IdFrom(null);
		public static IMetaExpression IsDeleted => DeletedFrom(null);

		private static Expr IdFrom(string alias) => new Expr(c => c.Doc(alias)?.Id, "id", IdFrom);
		private static Expr DeletedFrom(string alias) => new Expr(c => c.Doc(alias)?.Deleted, "isDeleted", DeletedFrom);
	}

	public static class Function
	{
		public static IExpression Count(IExpression expression)
		{
			var e = Expr.Of(expression);
			return new Expr(c => (long)(c.Group ?? new List<Dictionary<string, StoredDoc>> { c.Row }).Count(r => e.Eval(c.With(r)) != null), aggregate: true);
		}

		public static IExpression Lower(IExpression expression) => Unary(expression, v => (v as string)?.ToLowerInvariant());
		public static IExpression Upper(IExpression expression) => Unary(expression, v => (v as string)?.ToUpperInvariant());
		public static IExpression Acos(IExpression expression) => Numeric(expression, Math.Acos);
		public static IExpression Sin(IExpression expression) => Numeric(expression, Math.Sin);
		public static IExpression Cos(IExpression expression) => Numeric(expression, Math.Cos);
		public static IExpression Radians(IExpression expression) => Numeric(expression, d => d * Math.PI / 180);

		private static Expr Unary(IExpression expression, Func<object, object> op)
		{
			var e = Expr.Of(expression);
			return new Expr(c => op(e.Eval(c)), aggregate: e.IsAggregate);
		}

		private static Expr Numeric(IExpression expression, Func<double, double> op) =>
			Unary(expression, v => v is long or double ? op(Values.ToDouble(v)) : null);
	}

	public interface IFullTextExpression
	{
		IExpression Match(string query);
	}

	public static class FullTextExpression
	{
		public static IFullTextExpression Index(string name) => new FullText(name);

		private sealed class FullText : IFullTextExpression
		{
			private readonly string _name;

			public FullText(string name) => _name = name;

			public IExpression Match(string query)
			{
				var terms = Regex.Matches(query ?? "", @"[\p{L}\p{N}]+\*?").Select(m => m.Value).ToList();
				return new Expr(c =>
				{
					FullTextIndexDef index;
					lock (c.Database.Store)
						index = c.Database.Store.Indexes.TryGetValue(_name, out var i) ? i as FullTextIndexDef : null;
					var doc = c.Doc(null);
					// An index name that was never created simply matches nothing in this stub,
					// whereas Couchbase Lite rejects the query.
					if (index == null || doc == null || terms.Count == 0) return false;
					var words = index.Properties
						.SelectMany(p => Words(Expr.Of(Expression.Property(p)).Eval(c) as string, index.Accents)).ToHashSet();
					// Every term must be present and is compared word for word after lower-casing,
					// with no stemming and no query operators such as OR or quoted phrases;
					// Couchbase Lite's full-text search stems words and interprets those
					// operators.
					return terms.All(t => t.EndsWith("*")
						? words.Any(w => w.StartsWith(Words(t.TrimEnd('*'), index.Accents).FirstOrDefault() ?? ""))
						: words.Contains(Words(t, index.Accents).First()));
				});
			}
		}

		internal static IEnumerable<string> Words(string text, bool ignoreAccents)
		{
			if (string.IsNullOrEmpty(text)) return Enumerable.Empty<string>();
			if (ignoreAccents)
				text = new string(text.Normalize(NormalizationForm.FormD)
					.Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark).ToArray());
			return Regex.Matches(text.ToLowerInvariant(), @"[\p{L}\p{N}]+").Select(m => m.Value);
		}
	}

	#endregion

	#region Indexes

	public interface IIndex
	{
	}

	public interface IValueIndexItem
	{
	}

	public interface IFullTextIndexItem
	{
	}

	public interface IValueIndex : IIndex
	{
	}

	public interface IFullTextIndex : IIndex
	{
		IFullTextIndex IgnoreAccents(bool ignoreAccents);
	}

	public static class ValueIndexItem
	{
		public static IValueIndexItem Expression(IExpression expression) => new Item();

		private sealed class Item : IValueIndexItem
		{
		}
	}

	public static class FullTextIndexItem
	{
		public static IFullTextIndexItem Property(string property) => new Item(property);

		internal sealed class Item : IFullTextIndexItem
		{
			public Item(string property) => Property = property;
			public string Property { get; }
		}
	}

	public static class IndexBuilder
	{
		public static IValueIndex ValueIndex(params IValueIndexItem[] items) => new Value();

		public static IFullTextIndex FullTextIndex(params IFullTextIndexItem[] items) =>
			new FullTextIndexDef(items.Cast<FullTextIndexItem.Item>().Select(i => i.Property).ToList(), false);

		private sealed class Value : IValueIndex
		{
		}
	}

	internal sealed class FullTextIndexDef : IFullTextIndex
	{
		public FullTextIndexDef(List<string> properties, bool ignoreAccents)
		{
			Properties = properties;
			Accents = ignoreAccents;
		}

		public List<string> Properties { get; }
		public bool Accents { get; }

		public IFullTextIndex IgnoreAccents(bool ignoreAccents) => new FullTextIndexDef(Properties, ignoreAccents);
	}

	#endregion

	#region Select, data sources, joins, orderings

	public interface ISelectResult
	{
	}

	public interface ISelectResultAs : ISelectResult
	{
		ISelectResult As(string alias);
	}

	internal sealed class Column : ISelectResultAs
	{
		public Column(Expr expression, string name, bool all = false)
		{
			Expression = expression;
			Name = name;
			IsAll = all;
		}

		public Expr Expression { get; }
		public string Name { get; }
		public bool IsAll { get; }

		public ISelectResult As(string alias) => new Column(Expression, alias, IsAll);
	}

	public static class SelectResult
	{
		public static ISelectResultAs Expression(IExpression expression) => new Column(Expr.Of(expression), Expr.Of(expression).ColumnName);
		public static ISelectResultAs Property(string property) => Expression(Query.Expression.Property(property));
		public static ISelectResult All() => new Column(Expr.Of(Query.Expression.All()), null, true);
	}

	public interface IDataSource
	{
	}

	public interface IDataSourceAs : IDataSource
	{
		IDataSource As(string alias);
	}

	internal sealed class Source : IDataSourceAs
	{
		public Source(Lite.Database database, string alias)
		{
			Database = database;
			Alias = alias;
		}

		public Lite.Database Database { get; }
		public string Alias { get; }

		public IDataSource As(string alias) => new Source(Database, alias);
	}

	public static class DataSource
	{
		public static IDataSourceAs Database(Lite.Database database) => new Source(database, database.Name);
	}

	public interface IJoin
	{
	}

	public interface IJoinOn : IJoin
	{
		IJoin On(IExpression expression);
	}

	internal sealed class JoinClause : IJoinOn
	{
		public JoinClause(Source source, Expr on)
		{
			Source = source;
			On_ = on;
		}

		public Source Source { get; }
		public Expr On_ { get; }

		public IJoin On(IExpression expression) => new JoinClause(Source, Expr.Of(expression));
	}

	public static class Join
	{
		public static IJoinOn LeftJoin(IDataSource dataSource) => new JoinClause((Source)dataSource, null);
	}

	public interface IOrdering
	{
	}

	public interface ISortOrder : IOrdering
	{
		IOrdering Ascending();
		IOrdering Descending();
	}

	internal sealed class SortOrder : ISortOrder
	{
		public SortOrder(Expr expression, bool descending)
		{
			Expression = expression;
			IsDescending = descending;
		}

		public Expr Expression { get; }
		public bool IsDescending { get; }

		public IOrdering Ascending() => new SortOrder(Expression, false);
		public IOrdering Descending() => new SortOrder(Expression, true);
	}

	public static class Ordering
	{
		public static ISortOrder Property(string property) => Expression(Query.Expression.Property(property));
		public static ISortOrder Expression(IExpression expression) => new SortOrder(Expr.Of(expression), false);
	}

	#endregion

	#region Query stages

	public interface IQuery : IDisposable
	{
		IResultSet Execute();
	}

	public interface ISelect : IQuery
	{
		IFrom From(IDataSource dataSource);
	}

	public interface IFrom : IQuery
	{
		IJoins Join(params IJoin[] joins);
		IWhere Where(IExpression expression);
		IOrderBy OrderBy(params IOrdering[] orderings);
		ILimit Limit(IExpression limit, IExpression offset = null);
	}

	public interface IJoins : IQuery
	{
		IWhere Where(IExpression expression);
		IOrderBy OrderBy(params IOrdering[] orderings);
		ILimit Limit(IExpression limit, IExpression offset = null);
	}

	public interface IWhere : IQuery
	{
		IOrderBy OrderBy(params IOrdering[] orderings);
		ILimit Limit(IExpression limit, IExpression offset = null);
	}

	public interface IOrderBy : IQuery
	{
		ILimit Limit(IExpression limit, IExpression offset = null);
	}

	public interface ILimit : IQuery
	{
	}

	public static class QueryBuilder
	{
		public static ISelect Select(params ISelectResult[] results) => new QueryImpl(results.Cast<Column>().ToList(), false);
		public static ISelect SelectDistinct(params ISelectResult[] results) => new QueryImpl(results.Cast<Column>().ToList(), true);
	}

	internal sealed class QueryImpl : ISelect, IFrom, IJoins, IWhere, IOrderBy, ILimit
	{
		private readonly List<Column> _columns;
		private readonly bool _distinct;
		private Source _from;
		private List<JoinClause> _joins = new List<JoinClause>();
		private Expr _where;
		private List<SortOrder> _orderings = new List<SortOrder>();
		private Expr _limit, _offset;

		public QueryImpl(List<Column> columns, bool distinct)
		{
			_columns = columns;
			_distinct = distinct;
		}

		private QueryImpl With(Action<QueryImpl> change)
		{
			var copy = (QueryImpl)MemberwiseClone();
			change(copy);
			return copy;
		}

		public IFrom From(IDataSource dataSource) => With(q => q._from = (Source)dataSource);
		public IJoins Join(params IJoin[] joins) => With(q => q._joins = joins.Cast<JoinClause>().ToList());
		public IWhere Where(IExpression expression) => With(q => q._where = Expr.Of(expression));
		public IOrderBy OrderBy(params IOrdering[] orderings) => With(q => q._orderings = (orderings ?? new IOrdering[0]).Cast<SortOrder>().ToList());
		public ILimit Limit(IExpression limit, IExpression offset = null) => With(q => { q._limit = Expr.Of(limit); q._offset = (Expr)offset; });

		public IResultSet Execute()
		{
			var db = _from.Database;
			var ctx = new Ctx { MainAlias = _from.Alias, Database = db };
			List<Dictionary<string, StoredDoc>> rows = db.Snapshot().Where(d => !d.Deleted)
				.Select(d => new Dictionary<string, StoredDoc> { [_from.Alias] = d }).ToList();

			foreach (var join in _joins)
			{
				var others = join.Source.Database.Snapshot().Where(d => !d.Deleted).ToList();
				rows = rows.SelectMany(row =>
				{
					var matches = others.Select(o => new Dictionary<string, StoredDoc>(row) { [join.Source.Alias] = o })
						.Where(r => Values.ToBool(join.On_.Eval(ctx.With(r)))).ToList();
					return matches.Count > 0 ? matches : new List<Dictionary<string, StoredDoc>> { new Dictionary<string, StoredDoc>(row) { [join.Source.Alias] = null } };
				}).ToList();
			}

			if (_where != null)
				rows = rows.Where(r => Values.ToBool(_where.Eval(ctx.With(r)))).ToList();

			List<Ctx> contexts;
			if (_columns.Any(c => c.Expression.IsAggregate))
			{
				var group = new Ctx { MainAlias = ctx.MainAlias, Database = db, Group = rows, Row = rows.FirstOrDefault() };
				contexts = new List<Ctx> { group };
			}
			else
				contexts = rows.Select(ctx.With).ToList();

			if (_orderings.Count > 0)
			{
				var comparer = Comparer<Ctx>.Create((a, b) =>
				{
					foreach (var o in _orderings)
					{
						int c = Values.Compare(o.Expression.Eval(a), o.Expression.Eval(b));
						if (c != 0) return o.IsDescending ? -c : c;
					}
					return 0;
				});
				contexts = contexts.OrderBy(c => c, comparer).ToList();
			}

			var names = new List<string>();
			int unnamed = 0;
			foreach (var column in _columns)
				names.Add(column.Name ?? (column.IsAll ? _from.Alias : "$" + ++unnamed));

			IEnumerable<Result> results = contexts.Select(c => new Result(names, _columns.Select(col => col.Expression.Eval(c)).ToList()));
			if (_distinct)
				results = results.GroupBy(r => Values.ToJson(r.Data)).Select(g => g.First());
			if (_offset != null)
				results = results.Skip((int)Values.ToLong(_offset.Eval(ctx)));
			if (_limit != null)
				results = results.Take((int)Values.ToLong(_limit.Eval(ctx)));
			return new ResultSet(results.ToList());
		}

		/// <summary>
		/// Disposing does nothing in this stub; in Couchbase Lite it releases the query's
		/// resources.
		/// </summary>
		public void Dispose()
		{
		}
	}

	#endregion

	#region Results

	public interface IResultSet : IEnumerable<Result>, IDisposable
	{
		List<Result> AllResults();
	}

	internal sealed class ResultSet : IResultSet
	{
		private readonly List<Result> _results;

		public ResultSet(List<Result> results) => _results = results;

		/// <summary>
		/// This stub's result set can be enumerated any number of times and AllResults always
		/// returns every row, whereas a Couchbase Lite result set can be read only once.
		/// </summary>
		public List<Result> AllResults() => _results.ToList();
		public IEnumerator<Result> GetEnumerator() => _results.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public void Dispose()
		{
		}
	}

	/// <summary>A value read from a result by name or index.</summary>
	public sealed class Fragment
	{
		internal Fragment(object value) => Raw = value;

		private object Raw { get; }

		public object Value => Values.Wrap(Raw, false);
		public string String => Values.ToStr(Raw);
	}

	public sealed class Result : IDictionaryObject, IEnumerable<object>
	{
		private readonly List<string> _names;
		internal readonly List<object> Data;

		internal Result(List<string> names, List<object> data)
		{
			_names = names;
			Data = data;
		}

		private object Raw(string key)
		{
			int i = _names.IndexOf(key);
			return i < 0 ? null : Data[i];
		}

		private object Raw(int index) => index >= 0 && index < Data.Count ? Data[index] : null;

		public int Count => Data.Count;
		public ICollection<string> Keys => _names.ToList();
		public bool Contains(string key) => _names.Contains(key);

		public Fragment this[string key] => new Fragment(Raw(key));
		public Fragment this[int index] => new Fragment(Raw(index));

		public object GetValue(string key) => Values.Wrap(Raw(key), false);
		public string GetString(string key) => Values.ToStr(Raw(key));
		public string GetString(int index) => Values.ToStr(Raw(index));
		public int GetInt(string key) => (int)Values.ToLong(Raw(key));
		public int GetInt(int index) => (int)Values.ToLong(Raw(index));
		public double GetDouble(string key) => Values.ToDouble(Raw(key));
		public float GetFloat(string key) => (float)Values.ToDouble(Raw(key));
		public bool GetBoolean(string key) => Values.ToBool(Raw(key));
		public bool GetBoolean(int index) => Values.ToBool(Raw(index));
		public DateTimeOffset GetDate(string key) => Values.ToDate(Raw(key));
		public Blob GetBlob(string key) => Raw(key) as Blob;
		public DictionaryObject GetDictionary(string key) => Values.Wrap(Raw(key) as Dictionary<string, object>, false) as DictionaryObject;
		public ArrayObject GetArray(string key) => Values.Wrap(Raw(key) as List<object>, false) as ArrayObject;

		public IEnumerator<object> GetEnumerator() => Data.Select(v => Values.Wrap(v, false)).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	#endregion
}
