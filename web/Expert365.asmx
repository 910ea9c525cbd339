<%@ WebService Language="C#" Class="Expert365" %>
