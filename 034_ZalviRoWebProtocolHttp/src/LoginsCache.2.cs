using ZalviRo.Core;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Win32;
using System;
using System.Collections.Generic;
using System.Web;

namespace ZalviRo.Web.Protocol.Http
{
	/// <summary>
	/// Caches the outcome of each username/password pair.
	/// </summary>
	public class LoginsCache : SynchronizedCache<LoginCacheKey, LoginCacheValue>
	{
		public LoginsCache() : base( new LoginCacheKey.EqualityComparer() )
		{
		}

		internal ValidateLoginStatusEnum ValidateLogin( 
			string username, 
			string password, 
			int timeoutInSeconds, 
			IValidateUsernamePassword iValidateUsernamePassword, 
			INotifyAuthenticatedOrNot iNotifyAuthenticatedOrNot )
		{
			// The first caller for a pair stores Pending under the lock and goes on to validate.
			// Concurrent callers for the same pair find Pending and return it, so the validator
			// runs once per pair at a time.
			lock( this )
			{
				var key = new LoginCacheKey( username, password );
				var val = this[ key ];

				if( val != null )
				{
					if( val.Status == ValidateLoginStatusEnum.Validated || val.Status == ValidateLoginStatusEnum.Default )
					{
						// only notify authenticated or not for Validated or Default, not Pending or Refused  
						// this is because we handle the validation code here in for Validated/Default, otherwise (not Validated or Default)
						//   the notification is done below, out of this lock() { } context as said, it is this method that should call
						//   the notify for Pending or Refused
						if( iNotifyAuthenticatedOrNot != null )
						{
							iNotifyAuthenticatedOrNot.Notify( new AuthenticatedOrNotEventArgs() { Authenticated = val.Status == ValidateLoginStatusEnum.Validated } );
						}
						return ValidateLoginStatusEnum.Validated;
					}
					else
					{
						// Pending and Refused are returned as they are, with no notification.
						return val.Status;
					}
				}
				else
				{
					val = new LoginCacheValue() 
					{ 
						Status = ValidateLoginStatusEnum.Pending, 
					};

					Kernel.OutputDebugString( "*** new LoginCacheValue()" + Environment.NewLine );

					this[ key ] = val;
				}
			}

			// code below should be out of the lock() { } statement to prevent deadlocks with
			//   the database driver...
			// note that the iNotifyAuthenticatedOrNot is by design for logging, therefore it should not matter that
			//   he is called here instead of in the method validateLogin() where the lock() { } statement is...

			return validateLogin( 
				username, 
				password, 
				timeoutInSeconds, 
				iValidateUsernamePassword, 
				iNotifyAuthenticatedOrNot );
		}

		/// <summary>
		/// Runs outside the lock. If the validator throws, the entry gets Default and a failed
		/// notification is sent.
		/// </summary>
		private ValidateLoginStatusEnum validateLogin( 
			string username, 
			string password, 
			int timeoutInSeconds, 
			IValidateUsernamePassword iValidateUsernamePassword, 
			INotifyAuthenticatedOrNot iNotifyAuthenticatedOrNot )
		{
			Kernel.OutputDebugString( "*** internal validateLogin()" + Environment.NewLine );

			var status = ValidateLoginStatusEnum.Default;
			var key = new LoginCacheKey( username, password );
			// This is the Pending entry that ValidateLogin inserted.
			var val = this[ key ];

			try
			{
				var authenticated = iValidateUsernamePassword.Validate( username, password ); 
				status = authenticated ? ValidateLoginStatusEnum.Validated : ValidateLoginStatusEnum.Refused;
				val.Status = status;
				this[ key ] = val;

				if( iNotifyAuthenticatedOrNot != null )
				{
					iNotifyAuthenticatedOrNot.Notify( new AuthenticatedOrNotEventArgs() { Authenticated = authenticated } );
				}
				return status;

			}
			catch( Exception )
			{
				status = ValidateLoginStatusEnum.Default;
				val.Status = status;

				if( iNotifyAuthenticatedOrNot != null )
				{
					iNotifyAuthenticatedOrNot.Notify( new AuthenticatedOrNotEventArgs() { Authenticated = false } );
				}
				return ValidateLoginStatusEnum.Default;
			}
			finally
			{
				val.Status = status;
				// The expiry is stamped whatever the outcome. For example, 300 seconds gives five
				// minutes from now.
				val.ExpireDate = DateTime.Now.AddSeconds( timeoutInSeconds );

				lock( this )
				{
					this[ key ] = val;
				}
			}
		}
	}
}
