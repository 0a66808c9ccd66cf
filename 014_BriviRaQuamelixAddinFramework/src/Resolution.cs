/*
 * Describes one video resolution with its display text, aspect ratio and limits on frame rate,
 * data rate and quality. Resolutions are compared by size, descriptions, selection and aspect
 * ratio. The display strings are built lazily and cached, and building them fills in AspectRatio
 * from Width and Height when it is empty.
 */
#region

using System;
using QuameLix.ControlLibrary.Extensions;

#endregion

namespace BriviRa.Quamelix.AddinFramework
{
	public class Resolution : ICloneable
	{
		private string _longDesc;
		private string _longDesc2;
	    public Resolution()
		{
		}

	    public int Width { get; set; }
		public int Height { get; set; }
		public string Desc { get; set; }

		/// <summary>
		/// Built on first read: 1920, 1080, Desc 'HD' and an empty AspectRatio give '1920 x 1080 -
		/// HD (16:9)' and store '16:9' in AspectRatio. The cached text stays until it is set to
		/// null or empty, even if Width or Height changes.
		/// </summary>
		public string LongDesc
		{
			get
			{
				if (string.IsNullOrEmpty(_longDesc))
				{
					_longDesc = string.Format("{0} x {1}{2} ({3})", Width, Height, (string.IsNullOrEmpty(Desc) ? "" : " - " + Desc), (string.IsNullOrEmpty(AspectRatio) ? (AspectRatio = GetComputedAspectRatio()) : AspectRatio));
				}
				return _longDesc;
			}
			set { _longDesc = value; }
		}

		/// <summary>
		/// Same lazy caching without Desc: 1920 by 1080 gives '1920 x 1080 (16:9)' and sets
		/// AspectRatio if it was empty.
		/// </summary>
		public string LongDesc2
		{
			get
			{
				if (string.IsNullOrEmpty(_longDesc2))
				{
					_longDesc2 = string.Format("{0} x {1} ({2})", Width, Height, (string.IsNullOrEmpty(AspectRatio) ? (AspectRatio = GetComputedAspectRatio()) : AspectRatio));
				}
				return _longDesc2;
			}
			set { _longDesc2 = value; }
		}

		public bool Selected { get; set; }
		public bool Available { get; set; }
		public bool Custom { get; set; }
		public string AspectRatio { get; set; }

		public decimal MaxFPS { get; set; }
		public int MinDataRate { get; set; }
		public int SuggestedDataRate { get; set; }
		public int MaxDataRate { get; set; }
		public int MinQuality { get; set; }
		public int MaxQuality { get; set; }

		#region Equality Members

		#region Implementation of ICloneable

		public object Clone()
		{
			return this.Copy();
		}

		#endregion

		/// <summary>
		/// Requires an exact type match, so an instance of a subclass never equals a Resolution.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (Resolution)) return false;
			return Equals((Resolution) obj);
		}

		/// <summary>
		/// Reading LongDesc on both sides builds and caches it, and may set AspectRatio. Available,
		/// Custom, MaxFPS and the rate and quality limits do not take part.
		/// </summary>
		public bool Equals(Resolution other)
		{
			return other.Width == Width && other.Height == Height && Equals(other.Desc, Desc) && Equals(other.LongDesc, LongDesc) && other.Selected == Selected && other.AspectRatio == AspectRatio;
		}

		/// <summary>
		/// Uses the same six values as Equals, so equal objects hash alike; unchecked lets the
		/// multiplication wrap on overflow.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int result = Width;
				result = (result*397) ^ Height;
				result = (result*397) ^ (Desc != null ? Desc.GetHashCode() : 0);
				result = (result*397) ^ (LongDesc != null ? LongDesc.GetHashCode() : 0);
				result = (result*397) ^ Selected.GetHashCode();
				result = (result*397) ^ (AspectRatio != null ? AspectRatio.GetHashCode() : 0);
				return result;
			}
		}

		public static bool operator ==(Resolution left, Resolution right)
		{
			if (ReferenceEquals(left, right)) return true;
			if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;
			return left.Equals(right);
		}

		public static bool operator !=(Resolution left, Resolution right)
		{
			return !(left == right);
		}

		#endregion

		#region Computed Properties

		public string GetComputedAspectRatio()
		{
			int x, y;
			ComputeAspectRatio(Width, Height, out x, out y);
			return $"{x}:{y}";
		}

		/// <summary>
		/// Divides w and h by their greatest common divisor: 1920 by 1080 has gcd 120, giving 16:9.
		/// Portrait sizes are swapped first and swapped back, so 1080 by 1920 gives 9:16. Equal
		/// sides, including 0 by 0, give 1:1.
		/// </summary>
		public static void ComputeAspectRatio(int w, int h, out int x, out int y)
		{
			x = 1;
			y = 1;
			if (w == h) return;
			bool transpose = false;
			if (w < h)
			{
				transpose = true;
				var t = w;
				w = h;
				h = t;
			}

			var gcd = GCD(w, h);

			if (transpose)
			{
				x = h/gcd;
				y = w/gcd;
			}
			else
			{
				x = w/gcd;
				y = h/gcd;
			}
		}

		/// <summary>
		/// Euclid's algorithm: GCD(1920,1080) goes to GCD(1080,840), GCD(840,240), GCD(240,120),
		/// then GCD(120,0), which returns 120.
		/// </summary>
		private static int GCD(int a, int b)
		{
			return b == 0 ? a : GCD(b, a%b);
		}

		public bool IsPortrait
		{
			get { return Height > Width; }
		}

		public bool IsLandscape
		{
			get { return Width > Height; }
		}

		public bool IsSquare
		{
			get { return Width == Height; }
		}

		#endregion
	}
}
