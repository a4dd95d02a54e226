using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Windows
{
	[Serializable]
	public class WindowsCredential : Credential
	{
		/// <summary>
		/// getter setter for password
		/// </summary>
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				// The setters turn null into an empty string, so these properties never return
				// null.
				this.password = value ?? string.Empty;
			}
		}

		/// <summary>
		/// getter setter for username
		/// </summary>
		public string DomainUser
		{
			get
			{
				return this.domainUser;
			}
			set
			{
				this.domainUser = value ?? string.Empty;
			}
		}

		/// <summary>
		/// getter setter for domain
		/// </summary>
		public string Domain
		{
			get
			{
				return this.domain;
			}
			set
			{
				this.domain = value ?? string.Empty;
			}
		}

		/// <summary>
		/// getter setter for "Domain/Username"
		/// </summary>
		public string DomainDomainUser
		{
			get
			{
				// For example, domain "CORP" and user "jo" give "CORP\jo"; with an empty domain
				// the result is "\jo".
				return this.domain + @"\" + this.domainUser;
			}
			set
			{
				// The split is on a backslash. On failure both fields have already been set to
				// empty before the exception is thrown.
				if (!TryParse(value ?? string.Empty, out domainUser, out domain))
				{
					throw new FormatException("Invalid Format, expected 'domain/username'");
				}
			}
		}

		private string password = string.Empty;
		private string domainUser = string.Empty;
		private string domain = string.Empty;

		/// <summary>
		/// default constructor
		/// </summary>
		public WindowsCredential() : base() { }

		public WindowsCredential(CredentialScope scope)
			: base(scope)
		{

		}

		/// <summary>
		/// overloaded constructor
		/// </summary>
		/// <param name="domainDomainUser">domain\\username</param>
		/// <param name="password">password</param>
		public WindowsCredential(string domainDomainUser, string password)
		{
			// The parse result is ignored; null or empty input leaves both domain and user empty.
			TryParse(domainDomainUser ?? string.Empty, out this.domainUser, out this.domain);
			this.password = password ?? string.Empty;
		}

		/// <summary>
		/// overloaded constructor
		/// </summary>
		/// <param name="domain">domain</param>
		/// <param name="user">username</param>
		/// <param name="password">password</param>
		public WindowsCredential(string domain, string user, string password)
		{
			this.domainUser = user ?? string.Empty;
			this.domain = domain ?? string.Empty;
			this.password = password ?? string.Empty;
		}

		/// <summary>
		/// Parse the string to split up the domain user into domain and user
		/// </summary>
		/// <returns>True if parsing succeeded</returns>
		public static bool TryParse(string domainDomainUser, out string domainUser, out string domain)
		{
			// Empty pieces are dropped, so "CORP\jo" gives two parts, while "a\b\c" or "CORP\"
			// keeps the whole string as the user with an empty domain.
			string[] cred = domainDomainUser.Split(new char[]{'\\'}, StringSplitOptions.RemoveEmptyEntries);
			if (cred.Length == 2)
			{
				domainUser = cred[1];
				domain = cred[0];
				return true;
			}
			else if (!string.IsNullOrEmpty(domainDomainUser))
			{
				domainUser = domainDomainUser;
				domain = string.Empty;
				return true;
			}
			else
			{
				domainUser = string.Empty;
				domain = string.Empty;
				return false;
			}
		}

		/// <summary>
		/// returns the string representation of the credential
		/// </summary>
		/// <returns>string representation of the credential</returns>
		public override string ToString()
		{
			return "Domain = " + this.Domain + "\nUsername = " + this.DomainUser + "\nPassword = ********";
		}

		/// <summary>
		/// validates that the credentials are equal
		/// </summary>
		/// <param name="obj">credential to be compared with</param>
		/// <returns>true if equal</returns>
		public override bool Equals(object obj)
		{
			// Equality compares the ToString output, which includes domain and user, and the password;
			// GetHashCode uses the same string, so equal credentials hash equally.
			WindowsCredential wr = obj as WindowsCredential;
			if (wr == null)
			{
				return false;
			}
			if (wr != null)
			{
				if (wr.ToString().Equals(this.ToString()) && string.Equals(wr.Password, this.Password))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// returns the hashcode
		/// </summary>
		/// <returns>hashcode</returns>
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		/// <summary>
		/// Generates a prompt state Credential
		/// </summary>
		/// <param name="muiID">muid to associate with</param>
		public static Credential GetPromptCredential(MuiID muiID)
		{
			// A blank credential tied to the given MUID and set to the Prompt state.
			return new WindowsCredential()
			{
				MUID = muiID,
				State = CredentialState.Prompt
			};
		}
	}
}
