/*
 * A result that counts as failed whenever its error field is non-null, and records its creation
 * time in UTC. Both throw methods raise an OAuthException with code 400 when error is set and do
 * nothing otherwise. Only ThrowException lets the caller choose the exception type.
 */
using System;
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
	public class Result : IResult, ICloneable
	{
		public Result()
		{
			TimeUTC = DateTime.UtcNow;
		}

		public DateTime TimeUTC { get; set; }

		public virtual string error { get; set; }
		public virtual string error_description { get; set; }

		public void ThrowException(string msg = null, OAuthExceptionEnum type = OAuthExceptionEnum.Generic)
		{
			var failCode = GetCode();
			if (error != null)
				throw new OAuthException(msg, type)
				{
					Code = failCode,
					Error = this.error,
					ErrorDescription = this.error_description
				};

		}

		public virtual void ThrowIfFailed(string msg = null)
		{
			var failCode = GetCode();
			if (error != null)
				throw new OAuthException(msg)
				{
					Code = failCode,
					Error = this.error,
					ErrorDescription = this.error_description
				};
		}

		private int GetCode()
		{
			if (error != null) return 400;
			return 200;
		}

		/// <summary>
		/// Copies the base fields into a new T, so derived results can clone into their own type;
		/// any fields that T adds are left at their defaults.
		/// </summary>
		protected T Clone<T>() where T : Result, new()
		{
			var rs = new T();
			rs.TimeUTC = TimeUTC;
			rs.error = error;
			rs.error_description = error_description;
			return rs;
		}

		public virtual object Clone()
		{
			return Clone<Result>();
		}

		public string ToJson(Formatting formatting = Formatting.Indented)
		{
			return JsonConvert.SerializeObject(this, formatting);
		}

		public string ToString(Formatting formatting = Formatting.Indented)
		{
			return JsonConvert.SerializeObject(this, formatting);
		}
	}
}
