// Stand-in for Newtonsoft.Json.Schema (served only under the AGPL): validates a JSON token against a JSchema
// through NJsonSchema.
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
	public static class SchemaExtensions
	{
		public static bool IsValid(this JToken source, JSchema schema)
		{
			return schema.Schema.Validate(source).Count == 0;
		}
	}
}
