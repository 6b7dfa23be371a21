/*
 * Supplies the iOS Facebook component, obtained from FBComponentFactory, as this loader's
 * implementation.
 */
using UnityEngine;

namespace Facebook
{
	public class IOSFacebookLoader: FB.CompiledFacebookLoader
	{
        protected override IFacebook fb {
            get { return FBComponentFactory.GetComponent<IOSFacebook>(); }
        }
	}
}
