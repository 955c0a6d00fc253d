/*
 * Keeps five settings locally until bound to a CalendarClient, then reads and writes them through
 * that client's lock properties: title maps to the lock token, location to scope, uid to owner,
 * comment to type and priority to timeout.
 */
namespace CertificateTools {
	internal class ComponentBinding {

		public ComponentBinding() {
			title = location = uid = comment = "";
			priority = 0;
			
		}
		
		/// <summary>
		/// Pushes the locally stored values onto the new client, so settings made before binding
		/// carry over; afterwards the getters read from the client instead of the fields.
		/// </summary>
		public void Bind(CalendarClient value) {
			component = value;
			
			component.SetLockOwner(uid);
			component.SetLockScope(location);
			component.SetLockTimeout(priority);
			component.SetLockToken(title);
			component.SetLockType(comment);
		}
		public CalendarClient GetComponent() {
			return component;
		}
		public void SetTitle(string value) {
			if (component != null)
				component.SetLockToken(value);
			title = value;
		}
		public void SetLocation(string value) {
			if (component != null)
				component.SetLockScope(value);
			location = value;
		}
		public void SetUid(string value) {
			if (component != null)
				component.SetLockOwner(value);
			uid = value;
		}
		public void SetComment(string value) {
			if (component != null)
				component.SetLockType(value);
			comment = value;
		}
		public void SetPriority(int value) {
			if (component != null)
				component.SetLockTimeout(value);
			priority = value;
		}
		
		public string GetTitle() {
			if (component != null)
				return component.GetLockToken();
			else
				return title;
		}
		public string GetLocation() {
			if (component != null)
				return component.GetLockScope();
			else
				return location;
		}
		public string GetUid() {
			if (component != null)
				return component.GetLockOwner();
			else
				return uid;
		}
		public string GetComment() {
			if (component != null)
				return component.GetLockType();
			else
				return comment;
		}
		/// <summary>
		/// Once bound this reads GetLockTimeoutSeconds, not the local field, so the result comes
		/// from the client.
		/// </summary>
		public int GetPriority() {
			if (component != null)
				return component.GetLockTimeoutSeconds();
			else
				return priority;
		}
		
		/// <summary>
		/// Shallow copy: the clone stays bound to the same client object.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}

		private CalendarClient component = null;
		private string title;
		private string location;
		private string uid;
		private string comment;
		private int priority;
	}
}
