-- Lo que T-SQL da a los fragmentos SQL del código: isnull(a, b) y + entre textos.
create or replace function isnull(anyelement, anyelement) returns anyelement
    language sql immutable as 'select coalesce($1, $2)';
create or replace function concatenar(text, text) returns text
    language sql immutable as 'select $1 || $2';
create operator + (leftarg = text, rightarg = text, function = concatenar);
