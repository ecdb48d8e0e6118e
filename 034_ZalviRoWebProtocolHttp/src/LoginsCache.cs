/*
 * Caches login checks by username and password hash, letting one caller run the validator while
 * others for the same pair see Pending. ValidateLogin decides under the lock: it either answers
 * from the entry, or stores a Pending entry and calls validateLogin outside the lock.
 * validateLogin runs IValidateUsernamePassword, stores Validated, NotValidated or Default with an
 * expiry, and reports through INotifyAuthenticatedOrNot.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Win32;

namespace ZalviRo.Web.Protocol.Http
{
	public class LoginsCache : SynchronizedCache<LoginCacheKey, LoginCacheValue>
	{
		public LoginsCache() : base(new LoginCacheKey.EqualityComparer()) { }

		internal ValidateLoginStatusEnum ValidateLogin(string username, string password, int timeoutInSeconds, IValidateUsernamePassword iValidateUsernamePassword, INotifyAuthenticatedOrNot iNotifyAuthenticatedOrNot)
		{
			lock (this)
			{
				LoginCacheKey key = new LoginCacheKey(username, password);
				LoginCacheValue cacheValue = this[key];

				if (cacheValue != null)
				{
					// Only a final status notifies the caller; Pending and Default are returned as
					// they are, without notifying and without starting a new validation.
					if (cacheValue.Status == ValidateLoginStatusEnum.Validated || cacheValue.Status == ValidateLoginStatusEnum.NotValidated)
					{
						if (iNotifyAuthenticatedOrNot != null)
						{
							iNotifyAuthenticatedOrNot.Notify(new AuthenticatedOrNotEventArgs()
							{
								Authenticated = (cacheValue.Status == ValidateLoginStatusEnum.Validated)
							});
						}

						return cacheValue.Status;
					}
					else
					{
						return cacheValue.Status;
					}
				}

				// The Pending entry is stored before the lock is released, so a concurrent call
				// for the same pair sees it instead of validating again.
				cacheValue = new LoginCacheValue() { Status = ValidateLoginStatusEnum.Pending };
				Kernel.OutputDebugString("*** new LoginCacheValue()" + Environment.NewLine);

				this[key] = cacheValue;
				// by setting the caches like that, we can allow parallezing this whole code :
				// multiple threads can be calculting a validateLogin for a same user at the same time
				// (see validateLogin done after releaseing the lock here)
			}

			return validateLogin(username, password, timeoutInSeconds, iValidateUsernamePassword, iNotifyAuthenticatedOrNot);
		}

		private ValidateLoginStatusEnum validateLogin(string username, string password, int timeoutInSeconds, IValidateUsernamePassword iValidateUsernamePassword, INotifyAuthenticatedOrNot iNotifyAuthenticatedOrNot)
		{
			Kernel.OutputDebugString("*** internal validateLogin()" + Environment.NewLine);

			ValidateLoginStatusEnum hrStatus = ValidateLoginStatusEnum.Default;
			LoginCacheKey key = new LoginCacheKey(username, password);
			LoginCacheValue cacheValue = this[key];
			try
			{
				// Called outside the lock, so a slow validation does not block other keys.
				bool authenticated = iValidateUsernamePassword.Validate(username, password);
				hrStatus = authenticated ? ValidateLoginStatusEnum.Validated : ValidateLoginStatusEnum.NotValidated;

				cacheValue.Status = hrStatus;
				this[key] = cacheValue;

				if (iNotifyAuthenticatedOrNot != null)
				{
					iNotifyAuthenticatedOrNot.Notify(new AuthenticatedOrNotEventArgs()
					{
						Authenticated = authenticated
					});
				}

				return hrStatus;
			}
			catch (Exception)
			{
				// A throwing validator yields Default and a false notification.
				hrStatus = ValidateLoginStatusEnum.Default;
				cacheValue.Status = hrStatus;

				if (iNotifyAuthenticatedOrNot != null)
				{
					iNotifyAuthenticatedOrNot.Notify(new AuthenticatedOrNotEventArgs()
					{
						Authenticated = false
					});
				}

				return ValidateLoginStatusEnum.Default;
			}
			finally
			{
				cacheValue.Status = hrStatus;

				// Every outcome gets an expiry timeoutInSeconds from now; with 0, it is already
				// due when stored.
				cacheValue.ExpireDate = DateTime.Now.AddSeconds(timeoutInSeconds);
				lock (this)
				{
					this[key] = cacheValue;
				}
			}
		}
	}
	
}
