// Stand-in for Newtonsoft.Json.Schema (served only under the AGPL): generates a JSchema from a type through
// NJsonSchema, honouring the type's Newtonsoft attributes. Like the original generator, objects allow
// properties the type does not declare.
using System;

using NJsonSchema.NewtonsoftJson.Generation;

namespace Newtonsoft.Json.Schema.Generation
{
	public class JSchemaGenerator
	{
		public JSchema Generate(Type type)
		{
			return new JSchema(NJsonSchema.JsonSchema.FromType(type, new NewtonsoftJsonSchemaGeneratorSettings { AlwaysAllowAdditionalObjectProperties = true }));
		}
	}
}
