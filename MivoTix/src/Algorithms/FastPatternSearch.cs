using System;
using System.Collections;
using System.Text;

namespace MivoTix.Algorithms
{
	/// <summary>
	/// Searches a byte buffer for a pattern, one match per call. start advances past each match, so
	/// matches never overlap: "aa" in "aaaa" is found at 0 and 2.
	/// </summary>
	public class FastPatternSearch
	{
		private byte[] text;
		private byte[] pattern;
		private SearchAlgorithm searchAlgoritm;
		private int start;
		private int[] kmpNext;
		private int[] bmGs;
		private int[] bmBc;

		#region Events

		public event PatternMatchEventHandler PatternMatch;
		
		#endregion 

		#region Constructors


		public FastPatternSearch(string text, string pattern, SearchAlgorithm algoritm)
		{

			// Encoding.ASCII replaces characters outside ASCII with '?' in both the text and the
			// pattern.
			Encoding encoding = Encoding.ASCII;
			Init(encoding.GetBytes(text), 0, encoding.GetBytes(pattern), algoritm);

		}

		public FastPatternSearch(string text, int start, string pattern, SearchAlgorithm algoritm)
		{
			Encoding encoding = Encoding.ASCII;
			Init(encoding.GetBytes(text), start, encoding.GetBytes(pattern), algoritm);

		}

		public FastPatternSearch(byte[] buffer, byte[] pattern, SearchAlgorithm algoritm)
		{
			Init(buffer, 0, pattern, algoritm);
		}


		public FastPatternSearch(byte[] buffer, int start, byte[] pattern, SearchAlgorithm algoritm)
		{
			Init(buffer, start, pattern, algoritm);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only stores the inputs. The KMP and Boyer-Moore tables are built by the parameterless
		/// Init, which Count and FindFirst call.
		/// </summary>
		private void Init(byte[] buffer, int start, byte[] pattern, SearchAlgorithm algoritm)
		{
			this.text		= buffer;
			this.pattern	= pattern;
			searchAlgoritm	= algoritm;
			this.start		= start;
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Neither Count nor FindFirst resets start, so both continue from where the previous
		/// search stopped.
		/// </summary>
		public int Count()
		{
			int matches = 0;

			Init();

			// Each match also raises PatternMatch.
			while(-1 != MoveNext())
				matches++;
	
			return matches;
		}

		public int FindFirst()
		{
			Init();
			return MoveNext();
		}

		public int MoveNext()
		{
			int pos = -1;

			switch(searchAlgoritm)
			{
				case SearchAlgorithm.Naive: 
					pos = NaiveSearch();
					SetNewOffset(pos);
					break;
				case SearchAlgorithm.KnuthMorrisPratt: 
					pos = KmpSearch();
					SetNewOffset(pos);
					break;
				case SearchAlgorithm.BoyerMoore: 
					pos = BmSearch();
					SetNewOffset(pos);
					break;
			}

			if(pos != -1) // Fire off event with results
			{
				PatternMatchEventArgs args = new PatternMatchEventArgs(pos, pattern);

				OnPatternMatch(args);
			}

			return pos;
		}

		public int[] FindAll()
		{
			ArrayList searchArray = new ArrayList();

			for(int cur = this.FindFirst(); cur != -1; cur = this.MoveNext())
			{
				searchArray.Add(cur);
			}

			return (int[])searchArray.ToArray(typeof(int));
		}

		protected virtual void OnPatternMatch(PatternMatchEventArgs e)
		{
			// If any event receivers, raise the event.
			if(PatternMatch != null) 
				PatternMatch(this, e);
		}

		#endregion

		#region Private Methods

		private void SetNewOffset(int startIndex)
		{
			// The next search begins just after the match, which is why matches cannot overlap.
			if(startIndex != -1)
				start = startIndex + pattern.Length;
		}


		private void Init()
		{
			switch(searchAlgoritm)
			{
				case SearchAlgorithm.KnuthMorrisPratt: 

					// get a few variables.
					int m = pattern.Length;
					// the table will hold the slip-back distances.
					kmpNext = new int[m + 1];
					//initialize to equal or outside the bounds of the array.
					int i = 0;
					int j = kmpNext[0] = - 1;

					while (i < m)
					{
						while ((j > -1) && (pattern[i] != pattern[j]))
							j = kmpNext[j];

						i++;

						j++;

						// If pattern[i] equals pattern[j], falling back to j would test the same
						// byte and fail again, so kmpNext[j] is taken instead. The i < m guard
						// keeps pattern[m] from being read.
						if(i < m && pattern[i] == pattern[j])
						{
							kmpNext[i] = kmpNext[j];
						}
						else
						{
							kmpNext[i] = j;

						}
					}

					break;
				case SearchAlgorithm.BoyerMoore:
					// This is the bad-character table, indexed by byte value. The last pattern
					// byte is skipped so that no shift is zero. For "abcb": 'a' is 3, 'b' is 2,
					// 'c' is 1, and every other byte is 4.
					bmBc = new int[256];

					// get a few variables.
					int patternLength = pattern.Length;
					// the tables will hold the slip-back distances.
					bmGs = new int[patternLength + 1];

					//Initialize the first array
					int d;
					for(d = 0; d < 256; d++)
						bmBc[d] = patternLength;
            
					// set the distance we'll slip backwards
					for(d = 0; d < patternLength - 1; d++)
						bmBc[pattern[d]] = patternLength - d - 1;


					// *Declare and initialize the slip-back array for visited characters.

					 // will hold the slip-back distances.
					int[] slideArr = new int[patternLength + 1];
					// slideArr[k] is the length of the longest suffix of the pattern that ends at
					// k. The whole pattern trivially ends at m - 1.
					slideArr[patternLength - 1]=patternLength;

					int p = patternLength- 1;
					int q = 0;
					int k;
					for(k = patternLength - 2; k >= 0; k--)
					{
						// Inside the window already matched between p and q, the value is copied
						// from the mirrored position instead of being compared again.
						if (k > p && slideArr[k + patternLength - 1 - q] < k - p)
							slideArr[k] = slideArr[k + patternLength - 1 - q];
						else 
						{
							if( k < p )
								p = k;

							q = k;

							while (p >= 0 && pattern[p] == pattern[p + patternLength - 1 - q])
								p--;

							slideArr[k] = q - p;

						}
					}
        
					// *Declare and initialize the good-suffix-distance shifts array.

					// you have to fill the entire array with the default length
					for(k = 0; k < patternLength; k++) 
						bmGs[k] = patternLength;


					int skipValue = 0;

					// if there's a gap between the loops, you start would hit an error, so prevent it.
					for(k = patternLength - 1; k >= -1; k--)
					{
						// A k whose suffix length equals k + 1 marks a prefix that is also a
						// suffix. k = -1 fills the remaining shifts with m.
						if ((k == -1) || (slideArr[k] == k + 1))
						{
							while (skipValue < patternLength - 1 - k) 
							{
								if (bmGs[skipValue] == patternLength)
									bmGs[skipValue] = patternLength - 1 - k;

								++skipValue;
							}
						}
					}

					// account for repeated characters
					for(k = 0; k <= patternLength - 2; k++)
						bmGs[patternLength - 1 - slideArr[k]] = patternLength - 1 - k;       
            
					break;
			}
		}

		#region Algorithms

		private int NaiveSearch()
		{
			int thisPatternSize = pattern.Length;
			int fullSize = text.Length;

			// Stopping at fullSize - thisPatternSize keeps text[i + j] inside the buffer.
			for(int j = start; j <= fullSize - thisPatternSize; j++)
			{
				int i = 0;

				while(pattern[i] == text[i + j])
				{
					i++;

					// If we went through every character and all
					// matched, then we found the pattern!
					if(i == thisPatternSize)
						return j;
				}
			}

			return -1; // Pattern not found.
		}
		
		private int KmpSearch()
		{
			if(kmpNext == null)
				return -1;

			// get a few variables.
			int m = pattern.Length;
			int n = text.Length;

			int i = 0;
			int j = start;

			while (j < n)   // get through all of the text.
			{
				// if they don't match, slip back.
				while ((i > -1) && (pattern[i] != text[j]))
				{
					i = kmpNext[i];
				}
				
				// increment both counters, guaranteed to match.
				i++;
				j++;

				if (i >= m)  // if an index was found, return it.
				{
					i = kmpNext[i];
					return (j - m);
				}
			}
			return -1;          // if not, return "out-of-range."
		}


		private int BmSearch()
		{
			if(bmGs == null)
				return -1;

			int i;
			// get a few variables.
			int m = pattern.Length;
			int n = text.Length;

			int j = start;
			int curMax = -1;

			while (j <= n - m) 
			{

				for (i = m - 1; i >= 0 && pattern[i] == text[i + j]; i--) 
				{
					continue;
				}
				
				if (i < 0) // if we found it, add it to the matches.
				{
					curMax = j;
					j += bmGs[0];
					return curMax; // in this case, we found the VERY first match, so return.
				}
				else
				{
					// Shifts by the larger of the good-suffix and the bad-character distance. The
					// bad-character value is reduced by the m - 1 - i bytes that already matched.
					j += Math.Max(bmGs[i], bmBc[text[i + j]] - m + 1 + i);
				}
			}
			return -1;
		}
		#endregion


		
		#endregion
	}
}
