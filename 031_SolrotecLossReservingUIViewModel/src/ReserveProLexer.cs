// Lexer of the formula grammar ReservePro.g, the companion of ReserveProParser. No ANTLR 3 code
// generator is at hand, so this class is written by hand in the shape of a generated ANTLR 3 lexer:
// the same token types as the parser, one method per lexer rule, and the runtime's own error
// reporting and recovery (an unknown character is reported and dropped).
using Antlr.Runtime;

[System.CLSCompliant(false)]
public class ReserveProLexer : Lexer
{
	public const int EOF=-1;
	public const int ESC_SEQ=4;
	public const int EXPONENT=5;
	public const int FLOAT=6;
	public const int HEX_DIGIT=7;
	public const int ID=8;
	public const int INT=9;
	public const int OCTAL_ESC=10;
	public const int STRING=11;
	public const int UNICODE_ESC=12;
	public const int T__13=13;
	public const int T__14=14;
	public const int T__15=15;
	public const int T__16=16;
	public const int T__17=17;
	public const int T__18=18;
	public const int T__19=19;
	public const int T__20=20;
	public const int T__21=21;

	public ReserveProLexer()
	{
	}

	public ReserveProLexer(ICharStream input)
		: this(input, new RecognizerSharedState())
	{
	}

	public ReserveProLexer(ICharStream input, RecognizerSharedState state)
		: base(input, state)
	{
	}

	public override string GrammarFileName { get { return "ReservePro.g"; } }

	/// <summary>
	/// Blanks separate the terms of a formula and make no token (the grammar's @lexer::members).
	/// </summary>
	public override IToken NextToken()
	{
		while (input != null && IsBlank(input.LA(1)))
		{
			input.Consume();
		}
		return base.NextToken();
	}

	private static bool IsBlank(int c)
	{
		return c == ' ' || c == '\t' || c == '\r' || c == '\n';
	}

	private static bool IsDigit(int c)
	{
		return c >= '0' && c <= '9';
	}

	private static bool IsLetter(int c)
	{
		return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_';
	}

	/// <summary>
	/// Picks the rule from the next characters: the literals, ID, STRING, or a number (FLOAT when a
	/// '.' or an exponent follows the digits, else INT).
	/// </summary>
	public override void mTokens()
	{
		int c = input.LA(1);
		switch (c)
		{
		case '(': mLiteral(T__13, "("); return;
		case ')': mLiteral(T__14, ")"); return;
		case '*': mLiteral(T__15, "*"); return;
		case '+': mLiteral(T__16, "+"); return;
		case ',': mLiteral(T__17, ","); return;
		case '-': mLiteral(T__18, "-"); return;
		case '/': mLiteral(T__19, "/"); return;
		case '\u00b1': mLiteral(T__20, "\u00b1%"); return;
		case '^': mLiteral(T__21, "^"); return;
		case '"': mSTRING(); return;
		case '.': mFLOAT(); return;
		}

		if (IsLetter(c))
		{
			mID();
			return;
		}

		if (IsDigit(c))
		{
			int i = 1;
			while (IsDigit(input.LA(i)))
			{
				i++;
			}
			if (input.LA(i) == '.' || StartsExponent(i))
			{
				mFLOAT();
			}
			else
			{
				mINT();
			}
			return;
		}

		throw new NoViableAltException(string.Empty, 0, 0, input);
	}

	private void mLiteral(int type, string text)
	{
		Match(text);
		state.type = type;
		state.channel = DefaultTokenChannel;
	}

	// ID : ('a'..'z'|'A'..'Z'|'_') ('a'..'z'|'A'..'Z'|'0'..'9'|'_')* ;
	private void mID()
	{
		MatchAny();
		while (IsLetter(input.LA(1)) || IsDigit(input.LA(1)))
		{
			MatchAny();
		}
		state.type = ID;
		state.channel = DefaultTokenChannel;
	}

	// INT : '0'..'9'+ ;
	private void mINT()
	{
		MatchRange('0', '9');
		while (IsDigit(input.LA(1)))
		{
			MatchAny();
		}
		state.type = INT;
		state.channel = DefaultTokenChannel;
	}

	// FLOAT : ('0'..'9')+ '.' ('0'..'9')* EXPONENT? | '.' ('0'..'9')+ EXPONENT? | ('0'..'9')+ EXPONENT ;
	private void mFLOAT()
	{
		if (input.LA(1) == '.')
		{
			Match('.');
			MatchRange('0', '9');
			MatchDigits();
		}
		else
		{
			MatchDigits();
			if (input.LA(1) == '.')
			{
				Match('.');
				MatchDigits();
			}
			else
			{
				mEXPONENT();
			}
		}
		if (StartsExponent(1))
		{
			mEXPONENT();
		}
		state.type = FLOAT;
		state.channel = DefaultTokenChannel;
	}

	private void MatchDigits()
	{
		while (IsDigit(input.LA(1)))
		{
			MatchAny();
		}
	}

	/// <summary>
	/// True when an exponent (e or E, an optional sign, a digit) starts at lookahead position i.
	/// </summary>
	private bool StartsExponent(int i)
	{
		int c = input.LA(i);
		if (c != 'e' && c != 'E')
		{
			return false;
		}
		c = input.LA(i + 1);
		if (c == '+' || c == '-')
		{
			c = input.LA(i + 2);
		}
		return IsDigit(c);
	}

	// fragment EXPONENT : ('e'|'E') ('+'|'-')? ('0'..'9')+ ;
	private void mEXPONENT()
	{
		if (input.LA(1) == 'e')
		{
			Match('e');
		}
		else
		{
			Match('E');
		}
		if (input.LA(1) == '+' || input.LA(1) == '-')
		{
			MatchAny();
		}
		MatchRange('0', '9');
		MatchDigits();
	}

	// STRING : '"' ( ESC_SEQ | ~('\\'|'"') )* '"' ;
	private void mSTRING()
	{
		Match('"');
		while (true)
		{
			int c = input.LA(1);
			if (c == '\\')
			{
				mESC_SEQ();
			}
			else if (c != '"' && c != CharStreamConstants.EndOfFile)
			{
				MatchAny();
			}
			else
			{
				break;
			}
		}
		Match('"');
		state.type = STRING;
		state.channel = DefaultTokenChannel;
	}

	// fragment HEX_DIGIT : ('0'..'9'|'a'..'f'|'A'..'F') ;
	private void mHEX_DIGIT()
	{
		int c = input.LA(1);
		if (IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
		{
			MatchAny();
			return;
		}
		MismatchedSetException mse = new MismatchedSetException(null, input);
		Recover(mse);
		throw mse;
	}

	// fragment ESC_SEQ : '\\' ('b'|'t'|'n'|'f'|'r'|'\"'|'\''|'\\') | UNICODE_ESC | OCTAL_ESC ;
	private void mESC_SEQ()
	{
		int c = input.LA(2);
		if (c == 'u')
		{
			mUNICODE_ESC();
		}
		else if (c >= '0' && c <= '7')
		{
			mOCTAL_ESC();
		}
		else
		{
			Match('\\');
			if ("btnfr\"'\\".IndexOf((char)input.LA(1)) < 0)
			{
				MismatchedSetException mse = new MismatchedSetException(null, input);
				Recover(mse);
				throw mse;
			}
			MatchAny();
		}
	}

	// fragment OCTAL_ESC : '\\' ('0'..'3') ('0'..'7') ('0'..'7') | '\\' ('0'..'7') ('0'..'7') | '\\' ('0'..'7') ;
	private void mOCTAL_ESC()
	{
		int max = input.LA(2) <= '3' ? 3 : 2;
		Match('\\');
		MatchRange('0', '7');
		for (int i = 1; i < max && input.LA(1) >= '0' && input.LA(1) <= '7'; i++)
		{
			MatchAny();
		}
	}

	// fragment UNICODE_ESC : '\\' 'u' HEX_DIGIT HEX_DIGIT HEX_DIGIT HEX_DIGIT ;
	private void mUNICODE_ESC()
	{
		Match('\\');
		Match('u');
		mHEX_DIGIT();
		mHEX_DIGIT();
		mHEX_DIGIT();
		mHEX_DIGIT();
	}
}
