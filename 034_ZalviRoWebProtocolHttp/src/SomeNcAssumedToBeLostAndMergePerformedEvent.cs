/*
 * Handler signature, a sender plus plain EventArgs, for SomeNcAssumedToBeLostAndMergePerformed
 * notifications.
 */
using System;

namespace ZalviRo.Web.Protocol.Http {
	public delegate void SomeNcAssumedToBeLostAndMergePerformedDelegate(
		object sender, 
		EventArgs e
	);
}
