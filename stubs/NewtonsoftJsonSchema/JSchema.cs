// Stand-in for Newtonsoft.Json.Schema (served only under the AGPL). Only the members src/Common/UI/JsonCommands.cs
// calls: a schema generated from a type, and a check of a JSON token against it. Both hand on to NJsonSchema.


namespace Newtonsoft.Json.Schema
{
	public class JSchema
	{
		internal JSchema(NJsonSchema.JsonSchema schema)
		{
			Schema = schema;
		}

		internal NJsonSchema.JsonSchema Schema { get; }

		public override string ToString() => Schema.ToJson();
	}
}
