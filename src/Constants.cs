/*
 * Holds the standard transform pad names and two parse flags as compile-time constants; the flags
 * are separate bits.
 */
namespace GstBase {
	public class Constants {
		public const string BASE_TRANSFORM_SRC_NAME = "src";
		public const string BASE_TRANSFORM_SINK_NAME = "sink";
		public const int BASE_PARSE_FLAG_DRAINING = 2;
		public const int BASE_PARSE_FLAG_LOST_SYNC = 1;
	}
}
