/*
 * Decrypts a response string with the given security mode and optional RSA key, JSON-decodes it,
 * and copies the err and data values into the new object. Byte input is first read as UTF-8. The
 * untyped class reads both values from a Hashtable, while the generic classes decode into their
 * own type and copy its fields. If decoding yields null, both fields keep their defaults.
 */
using System.Collections;
using System.Text;
using Dorbetor;
using Security = Ralnezo.Security;

namespace Ralnezo
{
	public class Rpc
	{
		public object data;
		public object err;

		public Rpc() {}

		public Rpc(Security.Mode mode, byte[] in_data, Security.RSAKey key = null)
		{
			init(mode, System.Text.Encoding.UTF8.GetString(in_data), key);
		}

		public Rpc(Security.Mode mode, string in_data, Security.RSAKey key = null)
		{
			init(mode, in_data, key);
		}

		private void init(Security.Mode mode, string in_data, Security.RSAKey key)
		{
			Hashtable result = NewJSON.JsonDecode(Security.decrypt(mode, in_data, key)) as Hashtable;
			// A JSON value that is not an object, such as an array, also fails this cast and
			// leaves err and data null.
			if (result == null) return;
			err = result["err"];
			data = result["data"];
		}
	}

	public class Rpc<DataType>
	{
		public object err;
		public DataType data = default(DataType);

		public Rpc() {}

		public Rpc(Security.Mode mode, byte[] in_data, Security.RSAKey key = null)
		{
			init(mode, System.Text.Encoding.UTF8.GetString(in_data), key);
		}
		
		public Rpc(Security.Mode mode, string in_data, Security.RSAKey key = null)
		{
			init(mode, in_data, key);
		}
		
		private void init(Security.Mode mode, string in_data, Security.RSAKey key)
		{
			// GetType() returns the runtime type, so a subclass is decoded as that subclass before
			// the cast back.
			Rpc<DataType> result = (Rpc<DataType>)NewJSON.JsonDecode(Security.decrypt(mode, in_data, key), GetType());
			if (result == null) return;
			err = result.err;
			data = result.data;
		}

	}

	public class Rpc<DataType, ErrorType>
	{
		public DataType data = default(DataType);
		public ErrorType err = default(ErrorType);

		public Rpc() {}

		public Rpc(Security.Mode mode, byte[] in_data, Security.RSAKey key = null)
		{
			init(mode, System.Text.Encoding.UTF8.GetString(in_data), key);
		}
		
		public Rpc(Security.Mode mode, string in_data, Security.RSAKey key = null)
		{
			init(mode, in_data, key);
		}
		
		private void init(Security.Mode mode, string in_data, Security.RSAKey key)
		{
			// An explicit cast throws if the decoded value is not null and not of this type,
			// unlike the untyped class's as-cast.
			Rpc<DataType, ErrorType> result = (Rpc<DataType, ErrorType>)NewJSON.JsonDecode(Security.decrypt(mode, in_data, key), GetType());
			if (result == null) return;
			err = result.err;
			data = result.data;
		}

	}
}
