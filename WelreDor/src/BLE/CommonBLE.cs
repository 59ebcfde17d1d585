/*
 * Turns byte arrays into uppercase two-digit hex text, either as a colon-separated address or as
 * one unbroken string.
 */
namespace WelreDor.BLE {
	public class CommonBLE {
		public static string Sender_Address_String( byte[] db_addr ) {
			// Prints byte 5 first, so {1,2,3,4,5,6} becomes 06:05:04:03:02:01; an array shorter
			// than six bytes throws.
			return db_addr[ 5 ].ToString( "X2" ) + ":" +
				db_addr[ 4 ].ToString( "X2" ) + ":" +
				db_addr[ 3 ].ToString( "X2" ) + ":" +
				db_addr[ 2 ].ToString( "X2" ) + ":" +
				db_addr[ 1 ].ToString( "X2" ) + ":" +
				db_addr[ 0 ].ToString( "X2" );
		}

		public static string GetString( byte[] bb, bool reverse ) {
			string txt = ""; 
			if( reverse) {
				for(int ii =  (bb.Length - 1); ii >= 0; ii--) {
					txt += bb[ ii ].ToString( "X2" );
				}
			} else {
				foreach( byte b in bb ) {
					txt += b.ToString( "X2" );
				}
			}
			return txt;
		}
	}
}
