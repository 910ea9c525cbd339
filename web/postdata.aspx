<%@ Page Language="C#" AutoEventWireup="true" Inherits="PostData" %>
