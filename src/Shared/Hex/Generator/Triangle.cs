using System.Collections.Generic;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// Triangle.
	/// </summary>
	public class Triangle {

		//==========
		// fields
		//==========

		//ivars
		List<Site> _sites;

		//==========
		// constructors
		//==========

		/// <summary>
		/// Initializes a new instance of the <see cref="Triangle"/> class.
		/// </summary>
		/// <param name="a">The first site.</param>
		/// <param name="b">The second site.</param>
		/// <param name="c">The third site.</param>
		public Triangle(Site a, Site b, Site c) {
			// Sites are stored in the order given.
			_sites = new List<Site> {a,  b,  c};
		}

		//==========
		// properties
		//==========

		/// <summary>
		/// Gets the sites.
		/// </summary>
		/// <value>The sites.</value>
		public List<Site> sites {
			get { return _sites; }
		}
		
		//==========
		// public methods
		//==========

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		/// releases references
		public void dispose() {
			// This empties the same list that sites hands out, so earlier callers see it empty.
			// Afterward sites returns null.
			_sites.Clear();
			_sites = null;
		}
	
	}
}
