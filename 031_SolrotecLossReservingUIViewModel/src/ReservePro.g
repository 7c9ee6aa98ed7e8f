/*
 * ReservePro.g: the grammar of the formulas of user-defined tables, methods and columns.
 *
 * ReserveProParser.cs was generated from this grammar (ANTLR 3, C# target, AST output) and
 * ReserveProLexer.cs follows its lexer rules; no code generator is at hand here, so the lexer is
 * kept by hand and both classes must keep the token types below in step:
 *   ESC_SEQ=4 EXPONENT=5 FLOAT=6 HEX_DIGIT=7 ID=8 INT=9 OCTAL_ESC=10 STRING=11 UNICODE_ESC=12
 *   '('=13 ')'=14 '*'=15 '+'=16 ','=17 '-'=18 '/'=19 '\u00b1%'=20 '^'=21
 *
 * A formula is an expression of:
 *   - numbers: 2, 0.5, .5, 1e3 (no sign of their own);
 *   - table, method or column names in double quotes, with an optional category suffix:
 *       "Paid Loss", "Paid Loss (SDF)";
 *   - function calls, with or without an argument list: Cumulate("Paid Loss"), HistoricalCum;
 *   - the operators + - * / ^ and '\u00b1%', and parentheses.
 *
 * The callers (FormulaBuilderVM, TableTemplateBase) first run the parser over the whole text to
 * find syntax errors, then read the lexer's tokens one by one: an ID is a function name, a STRING
 * a reference to a named table, any other token is kept as its text.
 *
 * Blanks between terms carry no meaning and make no token: the lexer skips them before each
 * token (see @lexer::members), so they take no token type.
 */
grammar ReservePro;

options
{
	language=CSharp3;
	output=AST;
}

@lexer::namespace{}
@parser::namespace{}

@lexer::members
{
	public override IToken NextToken()
	{
		while (input.LA(1) == ' ' || input.LA(1) == '\t' || input.LA(1) == '\r' || input.LA(1) == '\n')
		{
			input.Consume();
		}
		return base.NextToken();
	}
}

/*------------------------------------------------------------------
 * PARSER RULES
 *
 * The rule names follow the order of evaluation: expr joins terms
 * by + and -, addExpr joins factors by *, / and \u00b1%, multExpr
 * joins powers by ^, and powerExpr is a single operand.
 *------------------------------------------------------------------*/











number : ( INT | FLOAT ) ;


formula : expr EOF ;


expr :  addExpr ( ( '+' | '-' ) addExpr )* ;


addExpr : multExpr (( '*' | '/' | '\u00b1%' ) multExpr )* ;


multExpr: powerExpr ( '^' powerExpr )* ;


powerExpr : functionCall
	| '(' expr ')'
	| dataTable
	| number
	;

/*
 * A name in double quotes: a table, a method or a column, resolved by
 * the caller (FormulaNamespace.ParseName splits off the category).
 *
 * A bare ID is a function name; a function without arguments may be
 * written without parentheses, e.g. HistoricalCum.
 */


dataTable :  STRING ;


functionCall : ID ( '(' ( expr ( ',' expr )* )? ')' )? ;

/*------------------------------------------------------------------
 * LEXER RULES
 *------------------------------------------------------------------*/

ID  :	('a'..'z'|'A'..'Z'|'_') ('a'..'z'|'A'..'Z'|'0'..'9'|'_')*
    ;

INT :	'0'..'9'+
    ;

FLOAT
    :   ('0'..'9')+ '.' ('0'..'9')* EXPONENT?
    |   '.' ('0'..'9')+ EXPONENT?
    |   ('0'..'9')+ EXPONENT
    ;

STRING
    :  '"' ( ESC_SEQ | ~('\\'|'"') )* '"'
    ;

fragment
EXPONENT : ('e'|'E') ('+'|'-')? ('0'..'9')+ ;

fragment
HEX_DIGIT : ('0'..'9'|'a'..'f'|'A'..'F') ;

fragment
ESC_SEQ
    :   '\\' ('b'|'t'|'n'|'f'|'r'|'\"'|'\''|'\\')
    |   UNICODE_ESC
    |   OCTAL_ESC
    ;

fragment
OCTAL_ESC
    :   '\\' ('0'..'3') ('0'..'7') ('0'..'7')
    |   '\\' ('0'..'7') ('0'..'7')
    |   '\\' ('0'..'7')
    ;

fragment
UNICODE_ESC
    :   '\\' 'u' HEX_DIGIT HEX_DIGIT HEX_DIGIT HEX_DIGIT
    ;
