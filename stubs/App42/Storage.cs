// Stand-in for the App42 cloud storage SDK (com.shephertz.app42.paas.sdk.csharp), the leaderboard
// server. JSON documents are kept per database and collection in a file of the data folder
// (App42_<db>_<collection>.json), so they stay between runs. A query really filters (EQUALS, AND),
// orders by a key (numbers as numbers) and returns the page asked for. Each call answers at once
// through the callback it is handed: OnSuccess with a Storage, or OnException with an App42Exception
// when the file cannot be read or written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using com.shephertz.app42.paas.sdk.csharp.storage;
using UnityEngine;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception e);
	}

	public class App42Exception : Exception
	{
		public App42Exception(string message, Exception inner) : base(message, inner) { }
	}

	public static class App42API
	{
		public static void Initialize(string apiKey, string secretKey) { }
		public static StorageService BuildStorageService() { return new StorageService(); }
	}

	public static class App42Log
	{
		public static void SetDebug(bool debug) { }
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
	public enum Operator { EQUALS, AND }
	public enum OrderByType { DESCENDING }

	public class Query
	{
		internal string key;
		internal object value;
		internal Query left;
		internal Query right;

		internal bool Matches(JsonElement doc)
		{
			if (left != null)
				return left.Matches(doc) && right.Matches(doc);
			JsonElement found;
			if (doc.ValueKind != JsonValueKind.Object || !doc.TryGetProperty(key, out found))
				return false;
			return StorageService.Compare(found, JsonSerializer.SerializeToElement(StorageService.ToNode(value))) == 0;
		}
	}

	public static class QueryBuilder
	{
		public static Query Build(string key, object value, Operator op)
		{
			if (op != Operator.EQUALS)
				throw new ArgumentException("Build takes a comparison operator: " + op);
			return new Query { key = key, value = value };
		}

		public static Query CompoundOperator(Query q1, Operator op, Query q2)
		{
			if (op != Operator.AND)
				throw new ArgumentException("CompoundOperator takes a logical operator: " + op);
			return new Query { left = q1, right = q2 };
		}
	}

	/// <summary>The answer of a storage call: the documents found or stored.</summary>
	public class Storage
	{
		readonly IList<JSONDocument> jsonDocList;
		internal Storage(IList<JSONDocument> documents) { jsonDocList = documents; }
		public IList<JSONDocument> GetJsonDocList() { return jsonDocList; }

		public class JSONDocument
		{
			readonly string jsonDoc;
			readonly string createdAt;
			internal JSONDocument(string jsonDoc, string createdAt)
			{
				this.jsonDoc = jsonDoc;
				this.createdAt = createdAt;
			}
			public string GetJsonDoc() { return jsonDoc; }
			/// <summary>When the document was stored, UTC, ISO 8601.</summary>
			public string GetCreatedAt() { return createdAt; }
		}
	}

	public class StorageService
	{
		/// <summary>A stored record: the document and its creation time.</summary>
		class Record
		{
			public JsonElement doc { get; set; }
			public string createdAt { get; set; }
		}

		public void InsertJSONDocument(string dbName, string collectionName, Dictionary<string, object> json, App42CallBack callBack)
		{
			Storage result;
			try
			{
				string file = FileOf(dbName, collectionName);
				List<Record> records = Read(file);
				Record record = new Record
				{
					doc = JsonSerializer.SerializeToElement(ToNode(json)),
					createdAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)
				};
				records.Add(record);
				File.WriteAllText(file, JsonSerializer.Serialize(records));
				result = new Storage(new List<Storage.JSONDocument> { Document(record) });
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				callBack.OnException(new App42Exception("Storage could not save to " + dbName + "/" + collectionName + ": " + e.Message, e));
				return;
			}
			callBack.OnSuccess(result);
		}

		public void FindDocsWithQueryPagingOrderBy(string dbName, string collectionName, Query query, int max, int offset,
			string orderByKey, OrderByType type, App42CallBack callBack)
		{
			Storage result;
			try
			{
				// OrderBy is stable, so equal keys keep the order they were stored in; a document
				// without the key comes last.
				List<Storage.JSONDocument> page = Read(FileOf(dbName, collectionName))
					.Where(r => query.Matches(r.doc))
					.OrderBy(r => r.doc.TryGetProperty(orderByKey, out _) ? 0 : 1)
					.ThenByDescending(r => r.doc.TryGetProperty(orderByKey, out JsonElement v) ? v : default(JsonElement), Comparer<JsonElement>.Create(Compare))
					.Skip(offset).Take(max)
					.Select(Document).ToList();
				result = new Storage(page);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				callBack.OnException(new App42Exception("Storage could not read " + dbName + "/" + collectionName + ": " + e.Message, e));
				return;
			}
			callBack.OnSuccess(result);
		}

		static string FileOf(string dbName, string collectionName)
		{
			return Path.Combine(Application.dataPath, "App42_" + dbName + "_" + collectionName + ".json");
		}

		static List<Record> Read(string file)
		{
			// Anything in the file's place is read, so a folder or bad content there is a failure.
			if (!Path.Exists(file))
				return new List<Record>();
			return JsonSerializer.Deserialize<List<Record>>(File.ReadAllText(file)) ?? new List<Record>();
		}

		static Storage.JSONDocument Document(Record record)
		{
			return new Storage.JSONDocument(record.doc.GetRawText(), record.createdAt);
		}

		/// <summary>A value as JSON: text stays text, anything with a numeric form (ints, floats,
		/// the game's obscured numbers) becomes a number, dictionaries become objects.</summary>
		internal static JsonNode ToNode(object value)
		{
			if (value == null)
				return null;
			if (value is string)
				return JsonValue.Create((string)value);
			if (value is bool)
				return JsonValue.Create((bool)value);
			if (value is IDictionary<string, object>)
			{
				JsonObject obj = new JsonObject();
				foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
					obj[pair.Key] = ToNode(pair.Value);
				return obj;
			}
			string text = value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
			decimal number;
			if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return JsonValue.Create(number);
			return JsonValue.Create(text);
		}

		/// <summary>Numbers compare as numbers, anything else by its text.</summary>
		internal static int Compare(JsonElement a, JsonElement b)
		{
			if (a.ValueKind == JsonValueKind.Number && b.ValueKind == JsonValueKind.Number)
				return a.GetDecimal().CompareTo(b.GetDecimal());
			return string.CompareOrdinal(Text(a), Text(b));
		}

		static string Text(JsonElement e)
		{
			return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Undefined ? string.Empty : e.GetRawText();
		}
	}
}
