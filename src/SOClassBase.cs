/*
 * Reads a comma-separated file into new T objects: the first line names the columns, lines and
 * cells split inside quotes are rejoined, and each cell is written by reflection into the T field
 * named by its column.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

public class SOClassBase<T> : ScriptableObject where T : new() {
	
	public void Import (List<T> master, string target) {
		List<string> bufferStr = new List<string>();
		
		using (StreamReader reader = new StreamReader (target)) {
			while (!(reader.EndOfStream)) {
				bufferStr.Add (reader.ReadLine());
			}
		}

		string[] colomns = bufferStr [0].Split (',');
		bufferStr.RemoveAt (0);

		//split fixer
		for (int i = 0; i < bufferStr.Count; i++) {

			var quoteCount = bufferStr [i].Length - bufferStr [i].Replace ("\"", string.Empty).Length;

			// An odd quote count means a quoted cell runs onto the next line, so the lines are
			// joined with a newline and the same index rechecked.
			if( quoteCount % 2 != 0 ) {
				bufferStr[i] = bufferStr[i] + "\n" + bufferStr[i + 1];
				bufferStr.RemoveAt( i + 1 );
				i--;
			}
		}
		
		foreach( var content in bufferStr ) {
			
			var pieces = content.Split( ',' );

			// A row with no comma, such as a blank line, ends the whole import; rows already added
			// stay.
			if( pieces.Length == 1 ) {
				return;
			}
			
			var cells = new List<string>( pieces );

			for( int i = 0 ; i < cells.Count ; i ++) {
				
				var quoteCount = cells[i].Length - cells[i].Replace ("\"", string.Empty).Length;

				// Example: 1,"a,b",2 splits into 1, "a, b" and 2; the piece "a has one quote, so
				// it is merged with the next piece into "a,b", later unquoted to a,b.
				if( quoteCount % 2 != 0 ) {
					cells[i] = cells[i] + "," + cells[i + 1];
					cells.RemoveAt (i + 1);
					i --;
				}
			}

			//remove prefix & suffix
			for( int i = 0; i < cells.Count ; i ++) {
				if( cells[i].StartsWith("\"") && cells[i].EndsWith("\"")) {
					cells[i] = cells[i].Substring (1, cells[i].Length-2);
					// Doubled quotes inside a quoted cell stand for one quote.
					cells[i] = cells[i].Replace ("\"\"", "\"");
				}
			}
			
			// A cell count unlike the header's is logged and also ends the import.
			if( cells.Count != colomns.Length ) {
				Debug.LogWarning( string.Format("can't load: {0}", content ));

				foreach( var s in cells ) {
					Debug.Log ( s );
				}

				return;
			}

			var map = new Dictionary<string, string>();
			for( int i = 0; i < cells.Count; i ++ ) {
				map.Add( colomns[i], cells[i] );
			}
			
			var t = new T();
			
			foreach( var key in map.Keys ) {
				SetField( t, key, map[key]);
			}
			
			master.Add( t );
			
		}
	}
	
	void SetField(T t, string key, string value) {
		var bindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
		// Only fields are looked up, not properties; unknown columns are skipped.
		var fieldInfo = t.GetType().GetField(key, bindingFlags);
		
		if( fieldInfo == null ) {
			return;
		}

		if (value == string.Empty && fieldInfo.FieldType != typeof (string)) {
			value = "0";
		}

		if (fieldInfo.FieldType == typeof (int)) {
			fieldInfo.SetValue( t, int.Parse(value));
		} else if(fieldInfo.FieldType == typeof (string)) {
			fieldInfo.SetValue( t, value);
		} else if(fieldInfo.FieldType == typeof(double)) {
			// Floating and decimal text is parsed with the invariant culture, so a dot is the
			// separator.
			fieldInfo.SetValue( t, double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
		} else if(fieldInfo.FieldType == typeof(float)) {
			fieldInfo.SetValue( t, float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
		} else if(fieldInfo.FieldType == typeof(decimal)) {
			fieldInfo.SetValue( t, decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture) );
        } else if (fieldInfo.FieldType == typeof (bool)) {
            fieldInfo.SetValue (t, (value == "0") ? false : true);
        } else if (fieldInfo.FieldType == typeof (System.Numerics.BigInteger)) {
            fieldInfo.SetValue (t, System.Numerics.BigInteger.Parse(value));
        }
    }
}
