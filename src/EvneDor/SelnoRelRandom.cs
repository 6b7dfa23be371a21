/*
 * Produces a repeatable stream of pseudo-random ints from a four-word xorshift state. The state
 * can be set from a 32-character hex string and exported back to one, so a sequence can be saved
 * and resumed. ReSeed checks the seed before replacing the state, and NextAsBytes splits one Next
 * result into bytes.
 */
using UnityEngine;

namespace EvneDor
{   
	public class SelnoRelRandom{
		private int t;
		private int x=123456789, y=362436069, z=521288629, w=88675123;

		public SelnoRelRandom(){
		}

		public void ReSeed(string hexhash){
			if(hexhash.Length!=32){
				throw new SeedNotAcceptableException("Seed hash must be 32 hex characters exactly");
			}
			
			int[] hash=new int[4];
			
			for(int i=0;i<hash.Length;i++){
				// Each 8-character chunk becomes one word; chunks above 7FFFFFFF wrap to negative
				// ints (FFFFFFFF gives -1), and non-hex characters make Convert throw.
				hash[i]=System.Convert.ToInt32(hexhash.Substring(i*8,8),16);
			}
			
			ReSeed(hash);			
		}
		
		public void ReSeed(int[] hash){
			if(hash.Length!=4){
				throw new SeedNotAcceptableException("Seed hash must be 4 ints exactly");
			}
			
			if(hash[0]==0 && hash[1]==0 && hash[2]==0 && hash[3]==0){
				throw new SeedNotAcceptableException("Seed hash must be non zero");
			}
			
			x=hash[0];
			y=hash[1];
			z=hash[2];
			w=hash[3];
			
			t=0;
		}
		
		public int Next(){

			 t = x^(x<<11);
			 x=y;y=z;z=w;
			 return w = (w^(w>>19))^(t^(t>>8));		
		}
		
		public byte[] NextAsBytes(){
			byte[] bytes=new byte[4];
			int r=Next();
			
			// Bytes come out most significant first, so 0x01020304 gives {1,2,3,4}.
			bytes[0]=(byte)((r>>24)&0x0FF);
			bytes[1]=(byte)((r>>16)&0x0FF);
			bytes[2]=(byte)((r>>8)&0x0FF);
			bytes[3]=(byte)(r&0x0FF);
			
			return bytes;			
		}
		
		public string ExportSeedHash(){
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			
			// Negative words print in their eight-digit two's-complement form, so the result can
			// be passed back to ReSeed(string).
			sb.Append(System.Convert.ToString(x,16).PadLeft(8,'0'));
			sb.Append(System.Convert.ToString(y,16).PadLeft(8,'0'));
			sb.Append(System.Convert.ToString(z,16).PadLeft(8,'0'));
			sb.Append(System.Convert.ToString(w,16).PadLeft(8,'0'));
			
			return sb.ToString();
		}
		
		public class SeedNotAcceptableException:System.Exception{
			protected string _Message;
			public SeedNotAcceptableException(string message){
				this._Message=message;
			}
			public override string Message{
				get{
					return _Message;
				}
			}
		}
	}
}
