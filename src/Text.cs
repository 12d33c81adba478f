/*
 * Cleans free text into a canonical form and hashes it, and supplies the character-level helpers
 * that Normalize chains together. Normalize turns disallowed characters into spaces, closes spaces
 * before punctuation, collapses repeats, trims and drops a trailing period, so Hash gives one
 * digest for inputs that differ only in such details.
 */
using UnityEngine;
using System.Text;
public static class Text {

	public static string Normalize(string text)
	{
		text = text.ReplaceSpecialCharacter(" ", ' ', '.', ',', '!', '?', '\'', '-');
		// Example: "Hello ,  world!!" becomes "Hello,  world!!" here and "Hello, world!" after the
		// collapsing below.
		text = text.Replace(" !", "!").Replace(" .", ".").Replace(" ,", ",").Replace(" ?", "?").Replace(" '", "'").Replace("' ", "'");
		text = text.ReduceRepeatedCharacter(' ');
		text = text.ReduceRepeatedCharacter('.');
		text = text.ReduceRepeatedCharacter(',');
		text = text.ReduceRepeatedCharacter('!');
		text = text.ReduceRepeatedCharacter('?');
		text = text.ReduceRepeatedCharacter('\'');
		text = text.ReduceRepeatedCharacter('-');
		text = text.Trim();

		if(text.EndsWith(".")){
			text = text.Substring(0, text.Length-1);
		}

		return text;
	}
	
	public static string Hash(string text)
	{
		// Lowercasing before hashing makes the digest ignore case; the final ToLower turns
		// MD5Hash's uppercase hex into lowercase.
		return Toolkit.MD5Hash(Normalize(text).ToLower()).ToLower();
	}

	public static string ReduceRepeatedCharacter(this string src, char character)
	{
		var output = new System.Text.StringBuilder();
		bool didAppend = false;
		for(int i = 0; i < src.Length; i ++)
		{
			var c = src[i];
			// Any other character ends the current run, so only consecutive copies collapse: with
			// '.', "a...b.c" gives "a.b.c".
			if(c != character){
				didAppend = false;
			}
			if(!didAppend){
				output.Append(c);
				if(c == character){
					didAppend = true;
				}
			}
		}
		return output.ToString();
	}

	public static string ReplaceSpecialCharacter(this string src, string replacement, params char[] expect)
	{
		var output = new System.Text.StringBuilder();
		for(int i = 0; i < src.Length; i ++)
		{
			var c = src[i];

			if(char.IsLetter(c) || char.IsDigit(c) || expect.Contains(c)){
				output.Append(c);
			}
			else {
				output.Append(replacement);
			}
		}
		return output.ToString();
	}

	public static string RemoveNonFileCharacter(this string src)
	{
		// '.' is removed too, so "a.b" becomes "ab"; a file extension has to be appended after
		// calling this.
		return src.RemoveCharacter('<', '>', '/', '\\', '?', '%', '*', ':', '|', '\"', '.');
	}

	public static string RemoveCharacter(this string src, params char[] character)
	{
		var output = new System.Text.StringBuilder();
		for(int i = 0; i < src.Length; i ++)
		{
			var c = src[i];
			if(!character.Contains(c)){
				output.Append(c);
			}
		}
		return output.ToString();
	}
}
