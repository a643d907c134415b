/*
 * Blurs a texture in place by approximating a Gaussian with three box blurs per color channel.
 * Blur copies red, green and blue into separate byte arrays and blurs each one with gaussBlur_4.
 * It then scales the values by fade and writes them back, leaving alpha unchanged. Each box blur
 * is a horizontal running-sum sweep followed by a vertical one.
 */
using UnityEngine;

namespace Teldelix.Dalvatia.UI
{
	public class ImageBlur
	{
		/// <summary>
		/// radius is used as the Gaussian sigma. The same texture is returned after SetPixels32 and
		/// Apply. fade multiplies each color value, clamped to 0..255.
		/// </summary>
		static public Texture2D Blur(Texture2D image, int radius = 1, float fade = 1.0f)
		{
			int w = image.width;
			int h = image.height;
			
			Color32[] pix = image.GetPixels32();
			
			byte[][] tempClrArray = new byte[3][];
			byte[][] clrArray = new byte[3][];
			int clrLength = tempClrArray.Length;
			int arrayLength = pix.Length;

			for (int i=0; i < clrLength; i++){
				tempClrArray[i] = new byte[arrayLength];
				clrArray[i] = new byte[arrayLength];
			}
			
			for (int i =0; i < arrayLength; i++){
				tempClrArray[0][i] = clrArray[0][i] = pix[i].r;
				tempClrArray[1][i] = clrArray[1][i] = pix[i].g;
				tempClrArray[2][i] = clrArray[2][i] = pix[i].b;
			}
			
			for(int i = 0; i < clrLength; i++){
				clrArray[i] = gaussBlur_4(tempClrArray[i], w, h, radius);
			}
			
			for (int i = 0; i < arrayLength; i++){
				pix[i].r = (byte)Mathf.Clamp(clrArray[0][i] * fade, 0, 255);
				pix[i].g = (byte)Mathf.Clamp(clrArray[1][i] * fade, 0, 255);
				pix[i].b = (byte)Mathf.Clamp(clrArray[2][i] * fade, 0, 255);
			}
			
			image.SetPixels32(pix);
			image.Apply();
			
			return (image);
		}
		
		static private int RGBToInt(float r, float g, float b){
			return Mathf.FloorToInt(r * 255) << 16 | Mathf.FloorToInt(g * 255) << 8 | Mathf.FloorToInt(b * 255);
		}
		
		static private Color IntToRGB(int clr){
			return new Color((clr >> 16 & 0xff)/255.0f, (clr >> 8 & 0xff)/255.0f, (clr & 0xff)/255.0f);
		}
		
		/// <summary>
		/// Returns n odd box widths that approximate a Gaussian of this sigma. For sigma 1 and n 3:
		/// wIdeal is about 2.24, so wl is 2, which becomes the odd 1, and wu is 3. mIdeal = -12 /
		/// -8 = 1.5, which rounds to 2, so the widths are 1, 1, 3 and the radii 0, 0, 1.
		/// </summary>
		static private byte[] boxesForGauss(float sigma, int n){
			float wIdeal = Mathf.Sqrt((12f*sigma*sigma / n) + 1);
			var wl = Mathf.FloorToInt(wIdeal);
			
			if (wl % 2 == 0)
				wl--;
			
			var wu = wl + 2;
			var mIdeal = (12*sigma*sigma - n*wl*wl - 4*n*wl - 3*n) / (-4*wl - 4);
			var	m = Mathf.Round(mIdeal);
			
			var sizes = new byte[n];
			
			for (int i = 0; i < n; ++i){
				sizes[i] = (byte)(i < m ? wl : wu);
			}
			
			return sizes;
		}
		
		static private byte[] gaussBlur_4(byte[] scl, int w, int h, float r)
		{
			var bxs = boxesForGauss(r, 3);
			byte[] tcl = new byte[scl.Length];
			tcl = boxBlur_4(scl, w, h, (bxs[0]-1) / 2);
			tcl = boxBlur_4(tcl, w, h, (bxs[1]-1) / 2);
			tcl = boxBlur_4(tcl, w, h, (bxs[2]-1) / 2);
			
			return tcl;
		}
		
		/// <summary>
		/// The horizontal pass reads the clone and writes into scl, overwriting the caller's array.
		/// The vertical pass then reads scl and writes the result into the clone, which is
		/// returned.
		/// </summary>
		static private byte[] boxBlur_4(byte[] scl, int w, int h, int r)
		{
			var tcl = scl.Clone() as byte[];
			
			tcl = boxBlurH_4(tcl, scl, w, h, r);
			tcl = boxBlurT_4(scl, tcl, w, h, r);
			
			return tcl;
		}
		
		/// <summary>
		/// Slides a 2r+1 window along each row, adding the pixel that enters and dropping the one
		/// that leaves. Pixels beyond either end count as copies of the row's end pixels fv and lv,
		/// and each output is the window mean. Each row needs at least 2r+1 pixels.
		/// </summary>
		static private byte[] boxBlurH_4(byte[] scl, byte[] tcl, int w, int h, int r) {
			var iar = 1f / (r+r+1);
			
			for (int i = 0; i<h; ++i) {
				int ti = i*w,
				li = ti,
					ri = ti+r;
				
				var fv = scl[ti];
				var lv = scl[ti+w-1];
				// This is the window centered one pixel before column 0: r+1 copies of fv plus the
				// first r pixels.
				var val = (r+1)*fv;
				
				for (int j = 0; j < r; ++j)
					val += scl[ti+j];
				
				for (int j = 0; j <= r ; ++j) {
					val += scl[ri++] - fv;
					tcl[ti++] = (byte)Mathf.Clamp(val*iar, 0, 255);
				}
				
				for (int j = r+1; j < w-r; ++j) {
					val += scl[ri++] - scl[li++];
					tcl[ti++] = (byte)Mathf.Clamp(val*iar, 0, 255);
				}
				
				for(int j = w-r; j < w  ; ++j) {
					val += lv - scl[li++];
					tcl[ti++] = (byte)Mathf.Clamp(val*iar, 0, 255);
				}
			}
			
			return tcl;
		}
		
		/// <summary>
		/// Uses the same running window as boxBlurH_4, but down each column, stepping by w. Each
		/// column needs at least 2r+1 rows.
		/// </summary>
		static private byte[] boxBlurT_4(byte[] scl, byte[] tcl, int w, int h, int r) {
			var iar = 1f / (r+r+1);
			
			for (int i = 0; i < w; i++) {
				var ti = i;
				var li = ti;
				var ri = ti+r*w;
				var fv = scl[ti];
				var lv = scl[ti+w*(h-1)];
				var val = (r+1)*fv;
				
				for (int j = 0; j < r; j++)
					val += scl[ti+j*w];
				
				for (int j = 0  ; j <= r ; j++) { 
					val += scl[ri] - fv;
					tcl[ti] = (byte)Mathf.Clamp(val*iar, 0, 255);
					ri+=w;
					ti+=w; 
				}
				
				for (int j = r+1; j < h-r; j++) {
					val += scl[ri] - scl[li];
					tcl[ti] = (byte)Mathf.Clamp(val*iar, 0, 255);
					li+=w; 
					ri+=w; 
					ti+=w; 
				}
				
				for (int j = h-r; j < h  ; j++) { 
					val += lv - scl[li];
					tcl[ti] = (byte)Mathf.Clamp(val*iar, 0, 255);
					li+=w;
					ti+=w; 
				}
			}
			
			return tcl;
		}
	}
}
