/*
 * Cleans event and parameter names into a restricted form and records every change it makes. One
 * lazily created shared instance holds the allowed character set. ValidateName replaces some
 * separators with underscores, drops any other character outside ASCII letters, digits and
 * underscore, and puts an X in front of reserved prefixes. It then fixes empty or over-long
 * results. The returned Validation carries the cleaned name and a list of error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace HyperCasual.Analytics
{
	/// <summary>
	/// firebase analyticsのイベント名には制約がある
	/// </summary>
	public class EventKeyValidator
	{
		/// <summary>
		/// 共有して使う検査用のインスタンス
		/// </summary>
		static EventKeyValidator instance;


		/// <summary>
		/// ここで定義した最大文字数を超えてはならない
		/// </summary>
		const int MaxLength = 40;


		/// <summary>
		/// 使用不可として定義している接頭語
		/// </summary>
		string[] prohibitedPrefixes = { "firebase_", "google_", "ga_", "unity_" };
		/// <summary>
		/// These four characters become '_' instead of being dropped, so "stage-end" stays readable
		/// as "stage_end".
		/// </summary>
		char[] replaceToUnderScore = { '.', '-', '+', ' ' };


		/// <summary>
		/// 使用可能な文字を定義する
		/// </summary>
		HashSet<char> validChars = new HashSet<char>();

		/// <summary>
		/// Builds 63 allowed characters: 26 lowercase letters, 26 uppercase letters, ten digits and
		/// the underscore.
		/// </summary>
		EventKeyValidator()
		{
			//英字のみのセットを作る
			for (int i = 0; i < 26; i++)
			{
				validChars.Add((char)('a' + i));
				validChars.Add((char)('A' + i));
			}


			//数字と許可された記号を入れる
			string othetValidChars = "1234567890_";

			for (int i = 0; i < othetValidChars.Length; i++)
			{
				validChars.Add(othetValidChars[i]);
			}
		}

		/// <summary>
		/// 入力された名前が、パラメータ名やイベント名として問題がないかを検査する
		/// 使用可能な文字のみになるように、使用不可になっている記号を削る
		/// </summary>
		public static Validation Validate(string name)
		{
			// The shared instance is created on first use, so the character set is built only
			// once.
			if (instance == null)
			{
				instance = new EventKeyValidator();
			}
			return instance.ValidateName(name);
		}

		/// <summary>
		/// 入力された名前が、パラメータ名やイベント名として問題がないかを検査する
		/// 使用可能な文字のみになるように、使用不可になっている記号を削る
		/// </summary>
		public static Validation ValidateWithoutAssertion(string name)
		{
			if (instance == null)
			{
				instance = new EventKeyValidator();
			}
			return instance.ValidateName(name);
		}



		/// <summary>
		/// The StringBuilder is created only at the first changed character and is seeded with the
		/// untouched prefix. A name that needs no change is therefore returned as the original
		/// string without copying.
		/// </summary>
		Validation ValidateName(string name)
		{
			StringBuilder buffer = null;

			Validation vr = new Validation();
			//不正な文字の排除
			for (int i = 0; i < name.Length; i++)
			{

				if (replaceToUnderScore.Contains(name[i]))
				{
					if (buffer == null)
					{
						buffer = new StringBuilder(name.Substring(0, i));
					}
					buffer.Append('_');
					vr.errors.Add("Wrong char:" + name[i]);
				}
				else if (validChars.Contains(name[i]) == false)
				{
					// Other disallowed characters are dropped but still logged as errors: "a!b"
					// becomes "ab", and "!!!" becomes empty and then "Invalid".
					if (buffer == null)
					{
						buffer = new StringBuilder(name.Substring(0, i));
					}
					vr.errors.Add("Wrong char:" + name[i]);
				}
				else
				{
					buffer?.Append(name[i]);
				}
			}

			//変更していたら、バッファから切り出した文字列を名前として返す
			if (buffer != null)
			{
				vr.validName = buffer.ToString();
			}
			else
			{
				//面倒くさそうな処理をせず終わらせたいので、安直に元の文字列を投げる
				vr.validName = name;
			}




			//禁止されている接頭語のついた名前から・・・
			foreach (var prefix in prohibitedPrefixes)
			{
				// The match is case-sensitive, so "Google_x" is kept while "google_x" becomes
				// "Xgoogle_x". That result no longer starts with any listed prefix, so later
				// prefixes cannot match it.
				if (vr.validName.StartsWith(prefix))
				{
					vr.validName = "X" + vr.validName;
					vr.errors.Add("Invalid prefix:" + prefix);
				}
			}
			//空は不正
			if (vr.validName.Length == 0)
			{
				vr.validName = "Invalid";
				vr.errors.Add("Name is empty");
			}
			else if (vr.validName.Length > MaxLength)
			{
				// Truncation happens after the X is added, so the X counts toward the 40
				// characters.
				vr.validName = vr.validName.Substring(0, MaxLength);
				vr.errors.Add("Name is too long");
			}
			return vr;
		}
	}


	/// <summary>
	/// 名前付け検査の結果を保持する
	/// </summary>
	public class Validation
	{
		public string validName;
		public List<string> errors = new List<string>();

		/// <summary>
		/// True whenever any change was made, including replacements that still left a usable name.
		/// </summary>
		public bool HasError { get { return errors.Count > 0; } }


		public override string ToString()
		{
			return string.Join("\n", errors.ToArray());
		}

	}

}
